/*
 * A mutable value holding the H, S and V components of one colour, with a constructor that sets
 * all three.
 */
namespace Microsoft.Windows.Controls.Primitives
{
    /// <summary>
    /// Цвет в модели HSV
    /// </summary>
    internal struct HsvColor
    {
        public double H;
        public double S;
        public double V;

        public HsvColor(double h, double s, double v)
        {
            H = h;
            S = s;
            V = v;
        }
    }
}

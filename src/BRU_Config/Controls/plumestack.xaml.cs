/*
 * Adds and removes PlumElement loops in TRStack's Children. A loop that already has a visual
 * parent can't be added.
 */
using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Шлейфы раздела
    /// </summary>
    public partial class plumestack : UserControl
    {
        public plumestack()
        {
            InitializeComponent();
        }

        public void MyAddChildren(PlumElement Шлейф)
        {
            TRStack.Children.Add(Шлейф);
        }

        public void MyDeleteChildren(PlumElement Шлейф)
        {
            TRStack.Children.Remove(Шлейф);
        }
    }
}

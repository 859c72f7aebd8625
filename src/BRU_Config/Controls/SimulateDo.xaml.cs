using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Симуляция реле: полоса заполняется за время задержки, затем мигает прямоугольник
    /// </summary>
    public partial class SimulateDo : UserControl
    {
        public SimulateDo()
        {
            InitializeComponent();
        }
    }
}

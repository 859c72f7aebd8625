using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Свободные реле раздела (вкладка "Свободные реле")
    /// </summary>
    public partial class FreeReleStack : UserControl
    {
        public FreeReleStack()
        {
            InitializeComponent();
        }
    }
}

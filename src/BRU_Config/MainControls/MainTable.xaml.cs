using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRU_Config.Controls;

namespace BRU_Config.MainControls
{
    /// <summary>
    /// Содержимое главного окна: список настроек и масштаб
    /// </summary>
    public partial class MainTable : UserControl
    {
        /// <summary>
        /// Поднимается при изменении масштаба, чтобы окно подогнало свой размер
        /// </summary>
        public static readonly RoutedEvent ScaleSlider_ValueChangedEvent = EventManager.RegisterRoutedEvent("ScaleSlider_ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainTable));
        public event RoutedEventHandler ScaleSlider_ValueChanged
        {
            add { AddHandler(ScaleSlider_ValueChangedEvent, value); }
            remove { RemoveHandler(ScaleSlider_ValueChangedEvent, value); }
        }

        public MainTable()
        {
            InitializeComponent();
        }

        public void OnClosing()
        {
            dataTable.OnClosing();
        }

        /// <summary>
        /// dataTable стоит в XAML раньше ползунка, поэтому он уже есть, когда ползунок получает
        /// начальное значение.
        /// </summary>
        private void ScaleSlider_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            dataTable.LayoutTransform = new ScaleTransform(e.NewValue, e.NewValue);
            RoutedEventArgs newEventArgs = new ReleEventArgs(0, ScaleSlider_ValueChangedEvent, this);
            RaiseEvent(newEventArgs);
        }
    }
}

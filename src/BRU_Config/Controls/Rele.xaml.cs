using System.Windows;
using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Свободное реле раздела: по щелчку реле добавляется в раздел
    /// </summary>
    public partial class Rele : UserControl
    {
        public int TriggerNumber;
        public int NumLinks;

        /// <summary>
        /// "AddClicked" с владельцем Rele уже зарегистрировано в ButtonWithNumber, повторная
        /// регистрация бросает исключение, поэтому реле пользуется тем же событием.
        /// </summary>
        public event RoutedEventHandler AddClicked
        {
            add { AddHandler(ButtonWithNumber.AddClickedEvent, value); }
            remove { RemoveHandler(ButtonWithNumber.AddClickedEvent, value); }
        }

        public static readonly RoutedEvent MyDataChangedEvent = EventManager.RegisterRoutedEvent("MyDataChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Rele));
        public event RoutedEventHandler MyDataChanged
        {
            add { AddHandler(MyDataChangedEvent, value); }
            remove { RemoveHandler(MyDataChangedEvent, value); }
        }

        /// <summary>
        /// Блокировка запрещает кнопку реле
        /// </summary>
        public Rele(int Номер, bool Блокировка)
        {
            TriggerNumber = Номер;
            InitializeComponent();
            button.IsEnabled = !Блокировка;
        }

        /// <summary>
        /// Описание реле из ресурса приложения "ReleComm<n>"
        /// </summary>
        public string Описание
        {
            get { return (string)App.Current.FindResource("ReleComm" + this.TriggerNumber.ToString()); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs e1 = new ReleEventArgs(this.TriggerNumber, ButtonWithNumber.AddClickedEvent, this);
            this.RaiseEvent(e1);
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace BRU_Config.Controls
{
    /// <summary>
    /// Логика взаимодействия для EditComment.xaml
    /// </summary>
    public partial class EditComment : UserControl
    {
        /// <summary>
        /// Bubbles, so a containing element can handle DoneEdit for this control.
        /// </summary>
        public static readonly RoutedEvent DoneEditEvent = EventManager.RegisterRoutedEvent("DoneEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditComment));

        // Provide CLR accessors for the event
        public event RoutedEventHandler DoneEdit
        {
            add { AddHandler(DoneEditEvent, value); }
            remove { RemoveHandler(DoneEditEvent, value); }
        }

        string _Текст;
        public string Текст
        {
            // Setting this replaces whatever is in the box, including text typed but not yet
            // stored.
            get { return _Текст; } set { _Текст = value; textBox.Text = _Текст; }
        }
        public EditComment()
        {
            InitializeComponent();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _Текст = textBox.Text;
                RoutedEventArgs newEventArgs = new ReleEventArgs(0, DoneEditEvent, this);
                RaiseEvent(newEventArgs);
            }
            else if (e.Key == Key.Escape)
            {
                // Raises DoneEdit without storing, and puts the stored text back in the box, so the
                // LostFocus that follows keeps Текст at its last stored value.
                textBox.Text = _Текст;
                RoutedEventArgs newEventArgs = new ReleEventArgs(0, DoneEditEvent, this);
                RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Stores the text without raising DoneEdit.
        /// </summary>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _Текст = textBox.Text;
        }
    }
}

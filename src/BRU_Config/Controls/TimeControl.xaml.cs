/*
 * Exposes a delay as two text boxes, minutes and seconds. Reading Minutes or Seconds parses the
 * box, and writing one goes through Заполнить, which raises the flag so that the text-changed
 * handler stays silent. Only edits made while the flag is down bubble up as
 * TimeControlDataChanged. Value joins the two numbers into a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Ввод задержки минутами и секундами
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// Поднимается, когда пользователь меняет минуты или секунды
        /// </summary>
        public static readonly RoutedEvent TimeControlDataChangedEvent = EventManager.RegisterRoutedEvent("TimeControlDataChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimeControl));
        public event RoutedEventHandler TimeControlDataChanged
        {
            add { AddHandler(TimeControlDataChangedEvent, value); }
            remove { RemoveHandler(TimeControlDataChangedEvent, value); }
        }

        /// <summary>
        /// Поля заполняются из кода (Minutes, Seconds), а не пользователем
        /// </summary>
        private bool ЗаполнениеИзКода;

        public TimeControl()
        {
            InitializeComponent();
        }

        public int Minutes
        {
            get { return Число(textBoxMinutes); }
            set { Заполнить(textBoxMinutes, value); }
        }

        public int Seconds
        {
            get { return Число(textBoxSeconds); }
            set { Заполнить(textBoxSeconds, value); }
        }

        /// <summary>
        /// Введенное время; пустое или нечисловое поле считается нулем
        /// </summary>
        public TimeSpan Value
        {
            // TimeSpan carries extra seconds over into minutes, so Minutes 1 and Seconds 75 give
            // 00:02:15.
            get { return new TimeSpan(0, Minutes, Seconds); }
        }

        public bool IsReadOnly
        {
            // The getter reports only the minutes box; the setter keeps both boxes in step.
            get { return textBoxMinutes.IsReadOnly; }
            set
            {
                textBoxMinutes.IsReadOnly = value;
                textBoxSeconds.IsReadOnly = value;
            }
        }

        private static int Число(TextBox Поле)
        {
            int n;
            // TryParse leaves n at 0 on empty text, non-numeric text or a number outside the int
            // range. Its result is ignored, so those cases read as zero.
            int.TryParse(Поле.Text, out n);
            return n;
        }

        private void Заполнить(TextBox Поле, int Значение)
        {
            // Setting Text raises TextChanged before the assignment returns, so the flag must be
            // up first and cleared after. Otherwise filling the boxes from code would report a
            // user change.
            ЗаполнениеИзКода = true;
            Поле.Text = Значение.ToString();
            ЗаполнениеИзКода = false;
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ЗаполнениеИзКода) return;
            // The number 0 is passed because this control belongs to no relay.
            RoutedEventArgs newEventArgs = new ReleEventArgs(0, TimeControlDataChangedEvent, this);
            RaiseEvent(newEventArgs);
        }
    }
}

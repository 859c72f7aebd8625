/*
 * A user control that edits one relay's comment and delay. Labels are bound to an application
 * resource keyed "ReleComm" plus the trigger number, and DoneEdit writes the edited comment back
 * into that resource. Delay input, whether typed as seconds or picked as minutes and seconds, goes
 * through the Задержка setter, which clamps the value and keeps both inputs in step. Text, comment
 * and picker changes raise the bubbling TrigerEditDataChanged event, and the delete button raises
 * ReleDeleteClicked, each with a ReleEventArgs carrying TriggerNumber.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Логика взаимодействия для TrigerEdit.xaml
    /// </summary>
    public partial class TrigerEdit : UserControl
    {
        /// <summary>
        /// Only its Bloked flag is read, to refuse entering comment edit mode.
        /// </summary>
        private Razdel Раздел;
        public int TriggerNumber;
        public Rele Рэле;
        private E_РежимВводаЗадержки _РежимВводаЗадержки;

        private string _Описание;
        private int _Задержка;
        /// <summary>
        /// True while the comment editor is open; DoneEdit does nothing when it is false, so a
        /// second commit from a later LostFocus is ignored.
        /// </summary>
        public bool ВРежимеРедактирования;

        public TrigerEdit(Rele _Рэле, Razdel _Раздел)
        {
            Раздел = _Раздел;
            Рэле = _Рэле;
            // Must run before Описание is set below, because that setter writes to ReleNomerLabel
            // and CommentLabel.
            InitializeComponent();

            TriggerNumber = Рэле.TriggerNumber;
            // _Описание starts null, so this stores the relay's text, or "(Описание реле)" for an
            // empty string, and raises TrigerEditDataChanged.
            Описание = Рэле.Описание;
            ВРежимеРедактирования = false;

            editComment.DoneEdit += new RoutedEventHandler(DoneEdit);
            // A resource reference, not a copy, so the label updates when DoneEdit replaces the
            // resource value.
            CommentLabel.SetResourceReference(Label.ContentProperty, "ReleComm" + this.TriggerNumber.ToString());
            ReleNomerLabel.Content = "Реле " + this.TriggerNumber.ToString();
            // Assigned to the field rather than the property, so input visibility stays as the
            // XAML declares it until РежимВводаЗадержки is set.
            _РежимВводаЗадержки = E_РежимВводаЗадержки.минуты;
        }

        // Declare the event using the RoutedEvent class.
        public static readonly RoutedEvent ReleDeleteClickeddEvent = EventManager.RegisterRoutedEvent(
            "ReleDeleteClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrigerEdit));
        // Provide CLR accessors for the event
        public event RoutedEventHandler ReleDeleteClicked
        {
            add { AddHandler(ReleDeleteClickeddEvent, value); }
            remove { RemoveHandler(ReleDeleteClickeddEvent, value); }
        }

        /// <summary>
        /// Handlers receive a ReleEventArgs and can cast to it to read TriggerNumber.
        /// </summary>
        public static readonly RoutedEvent TrigerEditDataChangedEvent = EventManager.RegisterRoutedEvent(
            "TrigerEditDataChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrigerEdit));
        // Provide CLR accessors for the event
        public event RoutedEventHandler TrigerEditDataChanged
        {
            add { AddHandler(TrigerEditDataChangedEvent, value); }
            remove { RemoveHandler(TrigerEditDataChangedEvent, value); }
        }

        private void Rele_textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new ReleEventArgs(this.TriggerNumber, TrigerEditDataChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// A string equal to one of the culture's number, currency or percent symbols is rejected
        /// outright; otherwise every character must pass Char.IsDigit, so "42" is accepted, "4a" is
        /// rejected, and an empty string is accepted.
        /// </summary>
        private bool AreAllValidNumericChars(string str)
        {
            //  Cycle through all characters in the string and see if they are all valid.
            bool valid = true;

            if (str == NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator || 
                str == NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator || 
                str == NumberFormatInfo.CurrentInfo.CurrencySymbol || 
                str == NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol || 
                str == NumberFormatInfo.CurrentInfo.NegativeSign || 
                str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator || 
                str == NumberFormatInfo.CurrentInfo.NumberGroupSeparator || 
                str == NumberFormatInfo.CurrentInfo.PercentDecimalSeparator || 
                str == NumberFormatInfo.CurrentInfo.PercentGroupSeparator || 
                str == NumberFormatInfo.CurrentInfo.PercentSymbol || 
                str == NumberFormatInfo.CurrentInfo.PerMilleSymbol || 
                str == NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol || 
                str == NumberFormatInfo.CurrentInfo.PositiveSign) return false;

            for (int i = 0, n = str.Length; i < n; i++)
            {
                char c = str[i];
                valid &= Char.IsDigit(c);
            }
            return valid;
        }

        private void Rele_textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the input handled cancels it, so typed text that is not all digits never
            // reaches the text box.
            e.Handled = !AreAllValidNumericChars(e.Text);
        }

        private void Rele_textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the box means a delay of 0.
            if (Rele_textBox.Text == "" || Rele_textBox.Text == null)
            {
                Задержка = 0;
            }

            else
            {
                // A digit string past the int range clamps to the top; pasted non-digits keep the
                // last delay.
                int Значение;
                // Example: "3000" parses and the setter clamps it to 2047; "abc" re-applies the
                // current delay, which rewrites the box with the old number.
                if (int.TryParse(Rele_textBox.Text, out Значение)) Задержка = Значение;
                else Задержка = AreAllValidNumericChars(Rele_textBox.Text) ? int.MaxValue : _Задержка;
            }
        }

        public string Описание
        {
            // Reads the application resource rather than _Описание, so the key must exist;
            // FindResource throws when it is missing.
            get { return (string)App.Current.FindResource("ReleComm" + this.TriggerNumber.ToString()); }
            set
            {
                // An empty value is stored as the placeholder, so setting "" again still differs
                // from the stored text and raises the event again.
                if (_Описание != value)
                {
                    if (value == "")
                    {
                        _Описание = "(Описание реле)";
                    }
                    else
                    {
                        _Описание = value;
                    }

                    RoutedEventArgs newEventArgs = new ReleEventArgs(this.TriggerNumber, TrigerEditDataChangedEvent, this);
                    RaiseEvent(newEventArgs);
                }
                // Restores the labels that Rele_Click blanks while the editor is shown.
                ReleNomerLabel.Content = "Реле " + this.TriggerNumber.ToString();
                CommentLabel.SetResourceReference(Label.ContentProperty, "ReleComm" + this.TriggerNumber.ToString());
            }
        }

        private void ReleDEL_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new ReleEventArgs(this.TriggerNumber, ReleDeleteClickeddEvent, this);
            RaiseEvent(newEventArgs);
        }

        private void Rele_Click(object sender, RoutedEventArgs e)
        {
            // A blocked section keeps the comment read-only.
            if (Раздел.Bloked) return;

            editComment.Visibility = Visibility.Visible;
            editComment.label.Content = "РЛ " + this.TriggerNumber.ToString();
            // The placeholder is shown to the user as an empty editor, so accepting it unchanged
            // stores the placeholder again.
            if (Описание == "(Описание реле)")
            {
                editComment.Текст = "";
            }
            else
            {
                editComment.Текст = this.Описание;
            }
            editComment.textBox.Focus();

            // Blanked so they don't show through the editor; the Описание setter restores them.
            ReleNomerLabel.Content = "";
            CommentLabel.Content = "";

            ВРежимеРедактирования = true;
        }

        private void DoneEdit(object sender, RoutedEventArgs e)
        {
            if (!ВРежимеРедактирования) return;

            editComment.Visibility = Visibility.Hidden;
            if (editComment.Текст != "")
            {
                // Example: a 150-character comment keeps its first 100 characters.
                int len = editComment.Текст.Length;
                if (len > 100) len = 100;
                this.Описание = editComment.Текст.Substring(0, len);
            }
            else
                this.Описание = "";
            ВРежимеРедактирования = false;
            // Written after the setter because the Описание getter and CommentLabel read this
            // resource; until this line they still show the old text.
            Application.Current.Resources["ReleComm" + this.TriggerNumber.ToString()] = _Описание;
        }

        private void editComment_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus commits the edit the same way as finishing it; the
            // ВРежимеРедактирования guard prevents a double commit.
            DoneEdit(sender, e);
        }

        public int Задержка
        {
            get { return _Задержка; }
            set
            { 
                // Clamped to 0..2047, then mirrored into both the text box and the picker.
                // Example: 125 gives 2 minutes 5 seconds, and 5000 becomes 2047, which gives 34
                // minutes 7 seconds.
                _Задержка = value;
                 if (_Задержка < 0) _Задержка = 0;
                if (_Задержка > 2047) //11 бит
                    _Задержка = 2047;
                Rele_textBox.Text = _Задержка.ToString();
                this.timePicker.Minutes = _Задержка / 60;
                this.timePicker.Seconds = _Задержка % 60;
            }
        }

        public E_РежимВводаЗадержки РежимВводаЗадержки
        {
            get
            {
                return _РежимВводаЗадержки;
            }
            set
            {
                // Only one input is visible at a time; Hidden, unlike Collapsed, keeps its layout
                // space.
                _РежимВводаЗадержки = value;
                if (_РежимВводаЗадержки == E_РежимВводаЗадержки.секунды)
                {
                    Rele_textBox.Visibility = Visibility.Visible;
                    timePicker.Visibility = Visibility.Hidden;
                }
                else
                {
                    Rele_textBox.Visibility = Visibility.Hidden;
                    timePicker.Visibility = Visibility.Visible;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so detaching first keeps the handler from being
            // attached twice.
            timePicker.TimeControlDataChanged -= new RoutedEventHandler(TimeControlDataChanged);
            timePicker.TimeControlDataChanged += new RoutedEventHandler(TimeControlDataChanged);
        }

        private void TimeControlDataChanged(object sender, RoutedEventArgs e)
        {
            // Forwards picker changes as this control's own data-changed event, tagged with the
            // trigger number.
            RoutedEventArgs newEventArgs = new ReleEventArgs(this.TriggerNumber, TrigerEditDataChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        private void Rele_textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The work item reselects after 100 ms, in case the click that gave focus has moved
            // the caret; Dispatcher.Invoke is needed because the pool thread cannot touch the text
            // box.
            Rele_textBox.SelectAll();
            ThreadPool.QueueUserWorkItem(a =>
            {
                Thread.Sleep(100);
                Rele_textBox.Dispatcher.Invoke(new Action(() => { Rele_textBox.SelectAll(); }));
            });
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the control, the active input is committed: seconds mode parses the box
            // as Rele_textBox_LostFocus does, and minutes mode converts the picker, so 2 minutes
            // 30 seconds become 150.
            if (_РежимВводаЗадержки == E_РежимВводаЗадержки.секунды)
            {
                if (Rele_textBox.Text == "" || Rele_textBox.Text == null)
                {
                    Задержка = 0;
                }
                else
                {
                    int Значение;
                    if (int.TryParse(Rele_textBox.Text, out Значение)) Задержка = Значение;
                    else Задержка = AreAllValidNumericChars(Rele_textBox.Text) ? int.MaxValue : _Задержка;
                }
            }
            else
            {
                //уход фокуса из контрола timePicker
                this.Задержка = timePicker.Value.Minutes * 60 + timePicker.Value.Seconds;
            }
        }
    }
}

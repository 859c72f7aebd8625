/*
 * Shows a numbered button whose background is tinted by its group number and whose image follows
 * its section type. Clicking it raises the bubbling AddClicked routed event, which carries the
 * button's Number. The constructors store the number and group before building the visual tree,
 * and apply the tint after it exists.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace BRU_Config.Controls
{
    public partial class ButtonWithNumber : UserControl
    {
        /// <summary>
        /// The three tints share alpha 40 of 255, so each fill stays mostly transparent over the
        /// button; setColorize chooses between them.
        /// </summary>
        public static SolidColorBrush FistColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 108, 122, 20)); //Блок реле
        public static SolidColorBrush SecondColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 20, 122, 89));//Группы реле
        public static SolidColorBrush TherdColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 122, 20, 20));//Остальные


        public int Number;
        public int НомерГруппы;
        public string Описание;

        public static readonly RoutedEvent AddClickedEvent = EventManager.RegisterRoutedEvent("AddClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Rele));
        public event RoutedEventHandler AddClicked
        {
            add { AddHandler(AddClickedEvent, value); }
            remove { RemoveHandler(AddClickedEvent, value); }
        }
        /// <summary>
        /// InitializeComponent has to run before setColorize, because the Colorise element it
        /// paints exists only after the XAML is loaded.
        /// </summary>
        public ButtonWithNumber(int _Number, int _НомерГруппы)
        {
            Number = _Number; НомерГруппы = _НомерГруппы;
            InitializeComponent();
            Описание = "";
            setColorize();
        }
        public ButtonWithNumber(int _Number, int _НомерГруппы, string _Описание)
        {
            Number = _Number; НомерГруппы = _НомерГруппы;
            InitializeComponent();
            Описание = _Описание;
            setColorize();
        }
        /// <summary>
        /// Group 0 leaves the XAML fill unchanged, 1 and 2 get their own brushes, and any other
        /// value, negatives included, falls through to the third brush.
        /// </summary>
        void setColorize()
        {
            if (НомерГруппы == 0) return;
            if (НомерГруппы == 1) { Colorise.Fill = FistColor; return; }
            if (НомерГруппы == 2) { Colorise.Fill = SecondColor; return; }
            Colorise.Fill = TherdColor;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Listeners get this button's Number through the event args, not through sender,
            // because the event bubbles through ancestors.
            RoutedEventArgs e1 = new ReleEventArgs(this.Number, ButtonWithNumber.AddClickedEvent, this);
            this.RaiseEvent(e1);
        }

        private EТипРаздела _ТипРаздела;
        public EТипРаздела ТипРаздела
        {
            get { return _ТипРаздела; }
            // The image changes only when the value differs, so assigning the current value
            // (including the initial default) leaves the image untouched; values other than the
            // two named types show the third image.
            set
            {
                if (_ТипРаздела != value)
                {
                    _ТипРаздела = value;
                    if(_ТипРаздела == EТипРаздела.пожарный) { image.Source = Razdel.КартПожарный; return; }
                    if (_ТипРаздела == EТипРаздела.охранный) { image.Source = Razdel.КартОхранный; return; }
                    image.Source = Razdel.КартNone; 
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}

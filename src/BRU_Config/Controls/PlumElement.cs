/*
 * A WPF user control for one numbered element: a button labelled "ШС N", optionally followed by a
 * description in brackets, a fill colour chosen by group number, and an image chosen by section
 * type. Plem_button_Click opens the inline editComment editor unless Раздел.Bloked is set.
 * Finishing the edit, or losing focus, writes the text back through Описание, which raises
 * PlumDataChanged when the value changes. The delete and simulate handlers only raise bubbling
 * routed events that carry Number, so the action itself is left to ancestors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Элемент шлейфа сигнализации
    /// </summary>
    public partial class PlumElement : UserControl
    {
        /// <summary>
        /// Shown in the label and carried in every ReleEventArgs raised. A later change reaches the
        /// label only when Описание is set again.
        /// </summary>
        public int Number;
        /// <summary>
        /// setColorize uses this to choose the fill: 0 leaves Colorise as it is, 1 and 2 pick the
        /// first two colours, and any other value, negatives included, picks the third.
        /// </summary>
        public int НомерГруппы;
        public bool СимуляцияНажата;

        private Razdel Раздел;        
        private string _Описание;
        private EТипРаздела _ТипРаздела;

        #region Events:
        /// <summary>
        /// Bubbles, so a containing control can handle removing this element, identified by the
        /// Number in the arguments.
        /// </summary>
        public static readonly RoutedEvent PlumDeleteClickedEvent = EventManager.RegisterRoutedEvent("PlumDeleteClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PlumElement));
        public event RoutedEventHandler PlumDeleteClicked
        {
            add { AddHandler(PlumDeleteClickedEvent, value); }
            remove { RemoveHandler(PlumDeleteClickedEvent, value); }
        }
        public static readonly RoutedEvent DataChangedEvent = EventManager.RegisterRoutedEvent("PlumDataChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PlumElement));
        public event RoutedEventHandler PlumDataChanged
        {
            add { AddHandler(DataChangedEvent, value); }
            remove { RemoveHandler(DataChangedEvent, value); }
        }
        public static readonly RoutedEvent PlumSimulate_ClickEvent = EventManager.RegisterRoutedEvent("PlumSimulate_Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PlumElement));
        public event RoutedEventHandler PlumSimulate_Click
        {
            add { AddHandler(PlumSimulate_ClickEvent, value); }
            remove { RemoveHandler(PlumSimulate_ClickEvent, value); }
        }
        #endregion
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="_Number">Номер ШС</param>
        /// <param name="_НомерГруппы">Номер группы</param>
        public PlumElement(int _Number, int _НомерГруппы, Razdel _Раздел)
        {
            Number = _Number;
            НомерГруппы = _НомерГруппы;
            Раздел = _Раздел;

            // Must run before Zonebutton, editComment or Colorise are used, because the named
            // elements exist only after InitializeComponent.
            InitializeComponent();
            Zonebutton.Content = "ШС " + Number.ToString(); //Надпись "ШС N"
            //Завершение редактирования комментария
            editComment.DoneEdit += new RoutedEventHandler(DoneEdit);
            
            // _Описание starts as null, so assigning "" counts as a change: it raises
            // PlumDataChanged once during construction and sets the plain label.
            Описание = "";
            ВРежимеРедактирования = false;
            setColorize();
            СимуляцияНажата = false;
        }

        /// <summary>
        /// Закрашивание цветом
        /// </summary>
        private void setColorize()
        {
            if (НомерГруппы == 0)
                return;

            if (НомерГруппы == 1)
                Colorise.Fill = ButtonWithNumber.FistColor;
            else if (НомерГруппы == 2)
                Colorise.Fill = ButtonWithNumber.SecondColor;
            else
                Colorise.Fill = ButtonWithNumber.TherdColor;
        }

        /// <summary>
        /// Описание
        /// </summary>
        public string Описание
        {
            get { return _Описание; }
            set
            {
                if (_Описание != value)
                {
                    _Описание = value;
                    RoutedEventArgs args = new ReleEventArgs(Number, DataChangedEvent, this);
                    RaiseEvent(args);
                }
                // For example, Number 3 with description "Вход" gives "ШС 3 (Вход)". The label is
                // rebuilt even when the value is unchanged, which restores the text that
                // Plem_button_Click cleared.
                if(_Описание != "")
                    Zonebutton.Content = "ШС " + Number.ToString() + " (" + _Описание + ")";
                else
                    Zonebutton.Content = "ШС " + Number.ToString();
            }
        }

		/// <summary>
		/// Переход в режим редактирования комментария
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void Plem_button_Click(object sender, RoutedEventArgs e)
        {
            // Editing is refused while the section is blocked.
            if (Раздел.Bloked) return;
            editComment.Visibility = Visibility.Visible;
            editComment.label.Content = "ШС " + Number.ToString();
            editComment.Текст = Описание;
            editComment.textBox.Focus();
            // The label is emptied while the editor covers it; DoneEdit restores it by setting
            // Описание.
            Zonebutton.Content = "";

            // не показываем картинку раздела
            image.Visibility = Visibility.Hidden;
            ВРежимеРедактирования = true;
        }

        /// <summary>
        /// Режим редактирования комментария
        /// </summary>
        public bool ВРежимеРедактирования;

        /// <summary>
        /// Завершение редактирования комментария
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoneEdit(object sender, RoutedEventArgs e)
        {
            // DoneEdit is reached from editComment.DoneEdit and from losing focus, so this flag
            // makes the second call do nothing.
            if (!ВРежимеРедактирования)
                return;

            editComment.Visibility = Visibility.Collapsed;
            if (editComment.Текст != "")
            {
                int iLength = editComment.Текст.Length;
                // Descriptions are capped at 100 characters; a 130-character text keeps its first
                // 100.
                if (iLength > 100)
                    iLength = 100;

                Описание = editComment.Текст.Substring(0, iLength);
            }
            else
                Описание = "";

            image.Visibility = Visibility.Visible;
            ВРежимеРедактирования = false;
        }

        private void GRbuttonDEL_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs args = new ReleEventArgs(Number, PlumDeleteClickedEvent, this);
            RaiseEvent(args);
        }

        // потерянный фокус
        private void editComment_LostFocus(object sender, RoutedEventArgs e)
        {
            DoneEdit(sender, e);
        }

        #region Симуляция:

        /// <summary>
        /// Запуск симуляции
        /// </summary>
        private void buttonSimulate_Click(object sender, RoutedEventArgs e)
        {
            // Only notifies ancestors; СимуляцияНажата is not changed here.
            RoutedEventArgs args = new ReleEventArgs(Number, PlumSimulate_ClickEvent, this);
            RaiseEvent(args);
        }

        #endregion

       /// <summary>
        /// Тип раздела
        /// </summary>
        public EТипРаздела ТипРаздела
        {
            get { return _ТипРаздела; }
            set
            {
                if (_ТипРаздела != value)
                {
                    _ТипРаздела = value;

                    // The image changes only on a real change of type, so assigning the current
                    // value leaves image.Source untouched. This includes the enum's default before
                    // any assignment.
                    if (_ТипРаздела == EТипРаздела.пожарный)
                        image.Source = Razdel.КартПожарный;
                    else if (_ТипРаздела == EТипРаздела.охранный)
                        image.Source = Razdel.КартОхранный;
                    else
                        image.Source = Razdel.КартNone;
                }
                
            }
        }      
    }
}

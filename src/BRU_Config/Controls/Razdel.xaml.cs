/*
 * Backs a WPF user control for one numbered section of a BRU configuration: it holds the section's
 * loops (PlumElement rows in Содержимое.PlumstackPanel), its relays (TrigerEdit rows in
 * Содержимое.triggerStack) and a stack of free relays (Rele buttons). A relay leaves that free
 * stack when it is added and goes back into it, in number order, when it is deleted. Edits pass
 * the Конфигурация.БлокироватьВсеДействия and Bloked guards and then raise the bubbling
 * RazdelChanged event for the owning window. Simulation, started from a loop's button, first runs
 * the ReleOn checks in Check_Data over the port named by Конфигурация.ИмяПорта. It then plays each
 * relay's delay in turn, with ЗапуситьАнимациюРеле and progressBarAnimation_Completed passing the
 * current relay through Текущее_Реле. The description is edited in place by swapping a label for a
 * text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using BRU_Config.Common;
using System.Threading;


namespace BRU_Config.Controls
{
    /// <summary>
    /// Interaction logic for Razdel.xaml
    /// </summary>
    public partial class Razdel : UserControl
    {
        /// <summary>
        /// Border colours that the Selected setter switches between; Notselbrush is for an
        /// unselected section and selbrush for a selected one.
        /// </summary>
        static SolidColorBrush Notselbrush = new SolidColorBrush(Color.FromRgb(0, 139, 139));
        static SolidColorBrush selbrush = new SolidColorBrush(Color.FromRgb(171,198,222));
        /// <summary>
        /// These images are static, so every Razdel instance shares the same lock and section-type
        /// pictures.
        /// </summary>
        public static BitmapImage ЗамокОткрыт = new BitmapImage(new Uri("/Welreren;component/Images/Замок зубр 2 open.png", UriKind.Relative));
        public static BitmapImage ЗамокЗакрыт = new BitmapImage(new Uri("/Welreren;component/Images/Замок зубр 2.png", UriKind.Relative));
        public static BitmapImage КартПожарный = new BitmapImage(new Uri("/Welreren;component/Images/Шлем пожарного.jpg", UriKind.Relative)); 
        public static BitmapImage КартОхранный = new BitmapImage(new Uri("/Welreren;component/Images/Фуражка охранника.jpg", UriKind.Relative));
        public static BitmapImage КартNone = new BitmapImage(new Uri("/Welreren;component/Images/Вопрос.jpg", UriKind.Relative)); 
        /// <summary>
        /// Fill for rectangle2: a black with alpha 38 of 255 that dims a locked section, and a
        /// fully transparent fill when it is unlocked.
        /// </summary>
        static SolidColorBrush Притушенный = new SolidColorBrush(Color.FromArgb(38, 0, 0, 0));
        static SolidColorBrush НеПритушенный = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        static String СообщениеРазделЗаблокирован = "Раздел заблокирован. Для разблокировки щелкните по изображению замка!";


        /// <summary>
        /// Shown in the label text, carried in every ReleEventArgs this control raises, and used by
        /// Check_Data as the section value for its loops.
        /// </summary>
        public int НомерРаздела;

        private BRU Конфигурация;

        /// <summary>
        /// Order matters here: Содержимое must exist before Bloked is assigned, because the setter
        /// touches Содержимое.triggerStack. InitializeComponent must run before any setter that
        /// writes label, image1 or labelComment.
        /// </summary>
        public Razdel(int Номер, bool _ГлобальнаяБлокировка, BRU _Конфигурация)
        {
            ГлобальнаяБлокировка = _ГлобальнаяБлокировка;
            Конфигурация = _Конфигурация;
            НомерРаздела = Номер;
            InitializeComponent();
            label.Content = "Раздел " + Номер;
            Содержимое = new BRUTree();
            СвободныеРеле = new FreeReleStack();
            // _Описание starts as null, so assigning "" counts as a change: it raises
            // RazdelChanged once during construction and sets the placeholder text.
            Описание = "";
            // The backing field is set directly, so the type setter's image and label update does
            // not run here.
            _ТипРаздела = EТипРаздела.None;
            // _Bloked is already false, so no event is raised, but the setter still sets the
            // open-lock image, the transparent overlay and editable relay fields.
            Bloked = false;
            _Selected = false;
            ВРежимеРедактирования = false;
        }
        
        private bool _Bloked;
        /// <summary>
        /// Получить или установить статус блокировки раздела. 
        /// Заблокированный раздел нельзя редактировать
        /// </summary>
        public bool Bloked
        {
            get { return _Bloked; }
            // The change event fires only when the value differs, but the lock image, overlay and
            // read-only state of every relay row are reapplied on every assignment. Assigning the
            // same value therefore refreshes the look without notifying anyone.
            set 
            {
                if (_Bloked != value)
                {
                    _Bloked = value;
                    RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
                    RaiseEvent(newEventArgs);
                }
                // Passes the lock state on to the relay stack itself, so it stays in step with
                // this section.
                Содержимое.triggerStack.Блокирован = _Bloked;

                if (_Bloked == true)
                {
                    image1.Source = ЗамокЗакрыт;
                    rectangle2.Fill = Притушенный;
                    foreach (TrigerEdit te in Содержимое.triggerStack.TRStack.Children)
                    {
                        te.Rele_textBox.IsReadOnly = true;
                        te.timePicker.IsReadOnly = true;
                    }
                }
                else
                {
                    image1.Source = ЗамокОткрыт;
                    rectangle2.Fill = НеПритушенный;
                    foreach (TrigerEdit te in Содержимое.triggerStack.TRStack.Children)
                    {
                        te.Rele_textBox.IsReadOnly = false;
                        te.timePicker.IsReadOnly = false;
                    }
                }

            }
        }
        public BRUTree Содержимое;
        public FreeReleStack СвободныеРеле;

        public bool ГлобальнаяБлокировка;
        
        /// <summary>
        /// Тип раздела
        /// </summary>
        private EТипРаздела _ТипРаздела;
        /// <summary>
        /// Получить или установить тип раздела
        /// </summary>
        public EТипРаздела ТипРаздела
        {
            get { return _ТипРаздела; }
            // Only a real change swaps the picture, rewrites the label as the type prefix plus the
            // section number, and raises RazdelChanged. Any value other than the two named types
            // falls back to the question-mark picture and the plain label.
            set 
            {
                if (_ТипРаздела != value)
                {
                    _ТипРаздела = value;
                    if (_ТипРаздела == EТипРаздела.пожарный)
                    {
                        image2.Source = КартПожарный;
                        label.Content = "Пожарный раздел " + НомерРаздела;
                    }
                    else if (_ТипРаздела == EТипРаздела.охранный)
                    {
                        image2.Source = КартОхранный;
                        label.Content = "Охранный раздел " + НомерРаздела;
                    }
                    else
                    {
                        image2.Source = КартNone;
                        label.Content = "Раздел " + НомерРаздела;
                    }
                    RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
                    RaiseEvent(newEventArgs);
                    
                }
            }
        }
        
        
        private String _Описание;
        /// <summary>
        /// Получить или установить комментарий. Не более или равно 100 символов
        /// </summary>
        public String Описание
        {
            get { return _Описание; }
            // Text longer than 100 characters is cut to its first 100: a 150-character value keeps
            // characters 0 to 99. The comparison uses the untruncated value, so assigning the same
            // long string again still counts as a change.
            set {
                if (_Описание != value)
                {
                    if (value.Length > 100) _Описание = value.Substring(0, 100);
                    else
                        _Описание = value;
                    RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
                    RaiseEvent(newEventArgs);
                }
                // An empty description shows the placeholder text instead of a blank label; this
                // runs on every assignment, even when nothing changed.
                if (_Описание == "") labelComment.Content = "Описание раздела";
                else
                    labelComment.Content = _Описание;
            }
        }

        /// <summary>
        /// Raised from mouse-down on the control and on the description label, with the section
        /// number, so a parent can mark this section as selected.
        /// </summary>
        public static readonly RoutedEvent SelectEvent =
            EventManager.RegisterRoutedEvent("Select", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(Razdel));

        public event RoutedEventHandler Select
        {
            add { AddHandler(SelectEvent, value); }
            remove { RemoveHandler(SelectEvent, value); }
        }


        /// <summary>
        /// The field name and the registered name differ ("PlumDeleted"); handlers attach through
        /// the PlumDeleted event below.
        /// </summary>
        public static readonly RoutedEvent PlemDeletedEvent =
            EventManager.RegisterRoutedEvent("PlumDeleted", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(Razdel));

        /// <summary>
        /// Событие генерится при удалении шлейфа из раздела
        /// </summary>
        public event RoutedEventHandler PlumDeleted
        {
            add { AddHandler(PlemDeletedEvent, value); }
            remove { RemoveHandler(PlemDeletedEvent, value); }
        }

        /// <summary>
        /// Returns true only when the port opens and both checks pass. It builds a map from loop
        /// number to section number. Loops still in Конфигурация.SHS map to 0, and loops placed in
        /// any section map to that section's НомерРаздела. Dictionary.Add throws on a repeated key,
        /// so a loop number must appear only once across all those lists. Every failure after the
        /// port opens closes it before returning.
        /// </summary>
        public bool Check_Data()
        {
            Dictionary<int, int> TestData = new Dictionary<int, int>();

            foreach (ButtonWithNumber item in Конфигурация.SHS.Children)
            {
                TestData.Add(item.Number, 0);
            }

            foreach (Razdel r in Конфигурация.razdelStack1.ZONES.Children)
            {
                foreach (PlumElement pl in r.Содержимое.PlumstackPanel.TRStack.Children)
                {
                    TestData.Add(pl.Number, r.НомерРаздела);
                }
            }

            // Запуск is a field, so this connection replaces any earlier ReleOn held by the
            // control.
            Запуск = new ReleOn(Конфигурация.ИмяПорта);
            if (!Запуск.ОткрытьПорт())
            {
                return false;
            }

            if (!Запуск.ПроверитьРаспределениеШлейфов(TestData))
            {
                Запуск.Close();
                MessageBox.Show("Конфигурация не записана в WELVOVIO БРУ!\n\rЗапишите эту конфигурацию в WELVOVIO БРУ.", "Внимание!");
                return false;
            }

            // One two-item list per relay in display order, [delay, relay number]; for example
            // relays 3 and 7 with delays 0 and 5 give [[0,3],[5,7]].
            List<List<Int32>> liststruct = new List<List<Int32>>();

            foreach (TrigerEdit td in Содержимое.triggerStack.TRStack.Children)
            {
                List<Int32> ltemp = new List<Int32>();

                ltemp.Add(td.Задержка);
                ltemp.Add(td.TriggerNumber);
                liststruct.Add(ltemp);
            }

            if (!Запуск.ПроверитьРаздел(НомерРаздела, liststruct))
            {
                Запуск.Close();
                MessageBox.Show("Конфигурация не записана в WELVOVIO БРУ!\n\rЗапишите эту конфигурацию в WELVOVIO БРУ.", "Внимание!");
                return false;
            }

            Запуск.Close();

            return true;
        }

        /// <summary>
        /// The loop's label text decides the mode: "Симулировать" starts a run and any other text
        /// stops it. Starting needs at least one relay and a passing Check_Data. It then locks the
        /// other loops' buttons and the relay fields, flashes the chosen loop, raises
        /// RazdelSimulateClick with 1, sends the loop number through ReleOn and starts the relay
        /// chain at relay 1.
        /// </summary>
        void SimulateClicked(object sender, RoutedEventArgs e)
        {
            PlumElement cl = (PlumElement)e.OriginalSource;
            if ((String)cl.labelSimulate.Content == "Симулировать")
            {

                if (Содержимое.triggerStack.TRStack.Children.Count == 0)
                {
                    MessageBox.Show("Нет реле в разделе для симуляции!", "Внимание!");
                    return;
                }

                if (!Check_Data()) return;

                // Marks only the clicked loop as pressed and disables every other loop's simulate
                // button, so one loop runs at a time.
                cl.СимуляцияНажата = true;
                foreach (PlumElement c in Содержимое.PlumstackPanel.TRStack.Children)
                {
                    if (c != cl)
                    {
                        c.buttonSimulate.IsEnabled = false;
                        c.СимуляцияНажата = false;
                    }
                }

                int номерШлейфаСмулируемого = cl.Number;

                cl.labelSimulate.Content = "Остановить";

                foreach (TrigerEdit te in Содержимое.triggerStack.TRStack.Children)
                {
                    te.Rele_textBox.IsReadOnly = true;
                    te.timePicker.IsReadOnly = true;
                }

                // A 0.5-second fade from opaque to clear that reverses and repeats forever, giving
                // a one-second blink cycle on the loop's rectangle.
                ButtonFlashAnimation = new DoubleAnimation();
                ButtonFlashAnimation.From = 1.0;
                ButtonFlashAnimation.To = 0.0;
                ButtonFlashAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                ButtonFlashAnimation.AutoReverse = true;
                ButtonFlashAnimation.RepeatBehavior = RepeatBehavior.Forever;
                cl.FlashRectangle.BeginAnimation(OpacityProperty, ButtonFlashAnimation);

                //generate event   
                RoutedEventArgs newEventArgs = new ReleEventArgs(1, SimulateClickEvent, this);
                RaiseEvent(newEventArgs);

                //сообщаем БРУ состояние шлейфа
                Запуск = new ReleOn(Конфигурация.ИмяПорта);
                Запуск.ТестСрабатыванияШлейфа(номерШлейфаСмулируемого);

                //устанавливаем анимацию на первое реле
                ЗапуситьАнимациюРеле(1);
            }
            else
            {
                // The stop path undoes the start path: it clears the blink, raises the event with
                // 0, removes each relay's progress item, re-enables the other loops and sends -1
                // through a new ReleOn.
                cl.labelSimulate.Content = "Симулировать";

                cl.FlashRectangle.BeginAnimation(OpacityProperty, null);
                RoutedEventArgs newEventArgs = new ReleEventArgs(0, SimulateClickEvent, this);
                RaiseEvent(newEventArgs);
                
                // Removing the animation returns Opacity to its base value, so it is set to 0
                // afterwards to hide the rectangle.
                cl.FlashRectangle.Opacity = 0.0;
                
                foreach (TrigerEdit te in Содержимое.triggerStack.TRStack.Children)
                {
                    // Only a SimulateDo placed at the front by the chain is removed; relays the
                    // chain never reached have none to remove.
                    if (te.SimulateStack.Children[0] is SimulateDo)
                        te.SimulateStack.Children.RemoveAt(0);
                    // Relay fields become editable again only if the section is not locked, so a
                    // lock set before simulation still holds afterwards.
                    if (!Bloked)
                    {
                        te.Rele_textBox.IsReadOnly = false;
                        te.timePicker.IsReadOnly = false;
                    }
                }

                foreach (PlumElement c in Содержимое.PlumstackPanel.TRStack.Children)
                {
                    if (c != cl)
                    {
                        c.buttonSimulate.IsEnabled = true;
                    }
                }
                Запуск = new ReleOn(Конфигурация.ИмяПорта);
                Запуск.ТестСрабатыванияШлейфа(-1);
            }
        }

        DoubleAnimation ButtonFlashAnimation;
        /// <summary>
        /// The 1-based position of the relay whose progress bar is running; ЗапуситьАнимациюРеле
        /// writes it and progressBarAnimation_Completed reads it to find where to go on.
        /// </summary>
        int Текущее_Реле;
        ReleOn Запуск;

        /// <summary>
        /// Starting at a 1-based relay position, it puts a SimulateDo at the front of each relay's
        /// SimulateStack. Zero-delay relays get a full bar and a blink at once, and the loop moves
        /// on to the next relay. The first relay with a delay gets a bar that fills over that many
        /// seconds, and the loop stops there; its Completed handler continues the chain. Example:
        /// delays [0,0,5,0] from 1 blink relays 1 and 2, start a 5-second bar on relay 3 and stop.
        /// After completion, relay 4 blinks, and position 5 is past the count of 4, which ends the
        /// chain.
        /// </summary>
        private void ЗапуситьАнимациюРеле(int НомерРеле)
        {
            for (; ; ) //бесконечный цикл
            {

                // A position past the last relay ends the chain; this also ends at once when the
                // section has no relays.
                if (НомерРеле > Содержимое.triggerStack.TRStack.Children.Count) break; //если последнее реле выключаемся из цикла

                TrigerEdit te = (TrigerEdit)Содержимое.triggerStack.TRStack.Children[НомерРеле - 1];

                SimulateDo s = new SimulateDo();
                s.HorizontalAlignment = HorizontalAlignment.Left;
                te.SimulateStack.Children.Insert(0, s);
                // A zero delay has no time to show, so the bar is drawn full and the rectangle
                // blinks to mark the relay as switched on.
                if (te.Задержка == 0)
                {
                    s.progressBar.Value = 100;
                    s.FlashRectangle.Opacity = 0;
                    DoubleAnimation ButtonFlashAnimation = new DoubleAnimation();
                    ButtonFlashAnimation.From = 1.0;
                    ButtonFlashAnimation.To = 0.0;
                    ButtonFlashAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    ButtonFlashAnimation.AutoReverse = true;
                    ButtonFlashAnimation.RepeatBehavior = RepeatBehavior.Forever;
                    s.FlashRectangle.BeginAnimation(OpacityProperty, ButtonFlashAnimation);
                }
                else
                {
                    // The bar's range is 0 to the delay, so the animation, running for delay
                    // seconds, fills it at one unit per second.
                    s.progressBar.Minimum = 0;
                    s.progressBar.Maximum = te.Задержка;
                    s.progressBar.Value = 0;
                    s.FlashRectangle.Opacity = 1.0;
                    progressBarAnimation = new DoubleAnimation();
                    progressBarAnimation.From = 0;
                    progressBarAnimation.To = te.Задержка;
                    progressBarAnimation.Duration = new Duration(TimeSpan.FromSeconds(te.Задержка));
                    progressBarAnimation.AutoReverse = false;
                    // Only the bar still shown goes on with the chain: a bar of a stopped run
                    // also completes, and after a restart it would advance the new run.
                    progressBarAnimation.Completed += (o, a) => { if (te.SimulateStack.Children[0] == s) progressBarAnimation_Completed(o, a); };

                    s.progressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, progressBarAnimation);
                }

                Текущее_Реле = НомерРеле;

                // Scrolls the relay just reached into view so the running step stays visible.
                te.BringIntoView();

                if (te.Задержка != 0) break; //реле с нулевой задержкой включается сразу

                НомерРеле++;
            }
        }

        /// <summary>
        /// Runs when a relay's delay bar finishes: it switches that relay's front SimulateDo from
        /// solid to blinking and continues the chain at the next position. If the front item is no
        /// longer a SimulateDo, the chain stops there. Any exception is swallowed, which also just
        /// ends the chain.
        /// </summary>
        private void progressBarAnimation_Completed(object sender, EventArgs e)
        {
            try
            {
                TrigerEdit te = (TrigerEdit)Содержимое.triggerStack.TRStack.Children[Текущее_Реле - 1];

                if (!(te.SimulateStack.Children[0] is SimulateDo)) return;

                ((SimulateDo)te.SimulateStack.Children[0]).FlashRectangle.Opacity = 0.0;
                DoubleAnimation ButtonFlashAnimation = new DoubleAnimation();
                ButtonFlashAnimation.From = 1.0;
                ButtonFlashAnimation.To = 0.0;
                ButtonFlashAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                ButtonFlashAnimation.AutoReverse = true;
                ButtonFlashAnimation.RepeatBehavior = RepeatBehavior.Forever;
                ((SimulateDo)te.SimulateStack.Children[0]).FlashRectangle.BeginAnimation(OpacityProperty, ButtonFlashAnimation);

                ЗапуситьАнимациюРеле(Текущее_Реле + 1);
            }
            catch (Exception)
            {

            }
        }

        DoubleAnimation progressBarAnimation;


        private bool _Selected;
        /// <summary>
        /// Получить или установить статус выделения бока раздела, если выделен, то граница будет синей
        /// </summary>
        public bool Selected
        {
            get { return _Selected; }
            // The border is recoloured on every assignment; no event is raised, so the owner
            // decides which section is selected.
            set
            {
                _Selected = value;
                if (Selected)
                    border1.BorderBrush = selbrush;
                else
                    border1.BorderBrush = Notselbrush;
            }
        }


        /// <summary>
        /// The Preview (tunnelling) event reaches this control before its children, so a click
        /// anywhere inside the section raises Select, even when a child handles the click.
        /// </summary>
        void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, SelectEvent, this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Both context-menu items do nothing under the global action block and only show a warning
        /// when the section is locked; otherwise they set the type through the ТипРаздела setter.
        /// </summary>
        private void PozarContextItem_Click(object sender, RoutedEventArgs e)
        {
            if (Конфигурация.БлокироватьВсеДействия) return;

            if (Bloked)
            {
                MessageBox.Show(СообщениеРазделЗаблокирован, "Внимание!");
                return; //раздел заблокирован
            }
            image2.Source = КартПожарный;
            ТипРаздела = EТипРаздела.пожарный;
            label.Content = "Пожарный раздел " + НомерРаздела;
        
        }

        private void OchanaContextItem_Click(object sender, RoutedEventArgs e)
        {
            if (Конфигурация.БлокироватьВсеДействия) return;

            if (Bloked)
            {
                MessageBox.Show(СообщениеРазделЗаблокирован, "Внимание!");
                return; //раздел заблокирован
            }
            image2.Source = КартОхранный;
            ТипРаздела = EТипРаздела.охранный;
            label.Content = "Охранный раздел " + НомерРаздела;
        }


        /// <summary>
        /// Passes any child change (loop, relay, free relay or relay stack) up as this section's
        /// RazdelChanged, carrying the section number.
        /// </summary>
        void MyDataChanged(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        #region Управление дочерними шлейфами

        /// <summary>
        /// Добавить шлейф в текущий раздел
        /// </summary>
        /// <param name="Кнопка"></param>
        /// <returns></returns>
        public bool AddPlum(ButtonWithNumber Кнопка)
        {
            // Returns false without adding anything when all actions are blocked or the section is
            // locked; only the locked case shows a message.
            if (Конфигурация.БлокироватьВсеДействия) return false;

            if (Bloked)
            {
                MessageBox.Show(СообщениеРазделЗаблокирован, "Внимание!");
                return false; //раздел заблокирован
            }

            // The new row copies number, group, description and type from the source button and
            // wires its delete, data-change and simulate events back to this section.
            PlumElement br = new PlumElement(Кнопка.Number, Кнопка.НомерГруппы, this);
            br.Описание = Кнопка.Описание;
            br.ТипРаздела = Кнопка.ТипРаздела;
            br.PlumDeleteClicked += new RoutedEventHandler(PlumDeleteClicked);
            br.PlumDataChanged += new RoutedEventHandler(MyDataChanged);
            br.PlumSimulate_Click += new RoutedEventHandler(SimulateClicked);

            Содержимое.PlumstackPanel.MyAddChildren(br);

            // The loop panel's height is the sum of its rows' heights, so three 50-pixel rows give
            // 150; it is recomputed after every add and delete.
            Double grig = 0;
            foreach (PlumElement tf in Содержимое.PlumstackPanel.TRStack.Children)
            {
                grig += tf.Height;
            }
            Содержимое.PlumstackPanel.Height = grig;

            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
            RaiseEvent(newEventArgs);

            return true;
        }

        /// <summary>
        /// Событие удаления шлейфа из раздела
        /// </summary>
        void PlumDeleteClicked(object sender, RoutedEventArgs e)
        {
            // Nothing is removed unless the user picks Yes; No is the default button of the
            // dialog.
            if (Конфигурация.БлокироватьВсеДействия) return;

            if (Bloked)
            {
                MessageBox.Show(СообщениеРазделЗаблокирован, "Внимание!");
                return; //раздел заблокирован
            }

            PlumElement sr = (PlumElement)e.OriginalSource;
            
            if (MessageBox.Show("Удаление шлейфа " + sr.Number + " из раздела?", 
                "Подтвердите", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) 
                == MessageBoxResult.No) return;

            Содержимое.PlumstackPanel.MyDeleteChildren(sr);

            // The removed loop is given as the event source, so handlers of PlumDeleted can read
            // which loop left the section.
            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, PlemDeletedEvent, sr);
            RaiseEvent(newEventArgs);

            Double grig = 0;
            foreach (PlumElement tf in Содержимое.PlumstackPanel.TRStack.Children)
            {
                grig += tf.Height;
            }
            Содержимое.PlumstackPanel.Height = grig;

            newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
            RaiseEvent(newEventArgs);

        }

        #endregion


        /// <summary>
        /// The lock picture toggles Bloked only when no higher lock applies. Those are the global
        /// action block (silent), a factory configuration, and the ГлобальнаяБлокировка passed in
        /// at construction (both with a message).
        /// </summary>
        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Конфигурация.БлокироватьВсеДействия) return;

            if (Конфигурация.Базовая == true)
            {
                MessageBox.Show("Заводская конфигурация, изменения заблокированы.", "Внимание!");
                return; //раздел заблокирован
            }

            if (ГлобальнаяБлокировка == true)
            {
                MessageBox.Show("Изменения заблокированы на уровне записи, закройте окно настройки и щелкните по замку для разблокировки в списке настроек.", "Внимание!");
                return; //раздел заблокирован
            }

            Bloked = !Bloked;
        }

        #region Управление реле/релями

        /// <summary>
        /// Добавить реле в раздел.
        /// </summary>
        public TrigerEdit AddRele(Rele Кнопка)
        {
            if (Конфигурация.БлокироватьВсеДействия) return null;

            if (Bloked)
            {
                MessageBox.Show(СообщениеРазделЗаблокирован, "Внимание!");
                return null; //раздел заблокирован
            }
            TrigerEdit te = new TrigerEdit(Кнопка, this);
            te.ReleDeleteClicked += new RoutedEventHandler(ReleDeleteClicked);
            te.TrigerEditDataChanged += new RoutedEventHandler(MyDataChanged);
            te.РежимВводаЗадержки = Содержимое.РежимВводаЗадержки;

            Содержимое.triggerStack.TRStack.Children.Add(te);
                        
            Double grig = 0;
            foreach (TrigerEdit tf in Содержимое.triggerStack.TRStack.Children)
            {
                grig += tf.Height;
            }
            Содержимое.triggerStack.Height = grig;
            
            Содержимое.triggerStack.TRStack.Height = grig;
            Содержимое.ReleGrid.RowDefinitions[1].Height = new GridLength(grig, GridUnitType.Pixel);

            te.BringIntoView();
            // Focus goes to the new row right after it is scrolled into view, so the user can type
            // its values at once.
            te.Focus();

            СвободныеРеле.RELES.Children.Remove(Кнопка);

            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
            RaiseEvent(newEventArgs);

            return te;
        }

        /// <summary>
        /// After the user confirms, the relay row is removed, the heights are recomputed, and its
        /// Rele button goes back into the free stack in number order. The button is put before the
        /// first free relay with a larger number, or appended if there is none. Example: free
        /// relays 1, 3, 6 and deleting relay 4 puts it at index 2, before 6.
        /// </summary>
        void ReleDeleteClicked(object sender, RoutedEventArgs e)
        {
            if (Конфигурация.БлокироватьВсеДействия) return;

            if (Bloked)
            {
                MessageBox.Show(СообщениеРазделЗаблокирован, "Внимание!");
                return; //раздел заблокирован
            }
            TrigerEdit sr = (TrigerEdit)e.OriginalSource;
            if (MessageBox.Show("Удаление реле " + sr.TriggerNumber + " из раздела?",
                "Подтвердите", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)
                == MessageBoxResult.No) return;

            Содержимое.triggerStack.TRStack.Children.Remove(sr);

            Double grig = 0;
            foreach (TrigerEdit tf in Содержимое.triggerStack.TRStack.Children)
            {
                grig += tf.Height;
            }
            Содержимое.triggerStack.Height = grig;

            Содержимое.triggerStack.TRStack.Height = grig;
            Содержимое.ReleGrid.RowDefinitions[1].Height = new GridLength(grig, GridUnitType.Pixel);

            int i = 0;
            Boolean b = false;
            //вставить удаляемое реле в свободные реле в нужную позицию
            foreach (Rele rel in СвободныеРеле.RELES.Children)
            {
                if (rel.TriggerNumber > sr.Рэле.TriggerNumber)
                {
                    СвободныеРеле.RELES.Children.Insert(i, sr.Рэле);
                    b = true;
                    break;
                }
                i++;
            }

            if (!b)
                СвободныеРеле.RELES.Children.Add(sr.Рэле);
            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, RazdelChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Добавить реле в стек свободных реле
        /// </summary>
        /// <param name="Номер"></param>
        public void AddFreeRele(int Номер)
        {
            // Each free relay is built with the global lock flag and a fixed 150 by 50 size, and
            // its add and change events are wired to this section.
            Rele r = new Rele(Номер, ГлобальнаяБлокировка);
            r.Width = 150;
            r.Height = 50;
            r.ReleName.Content = "Реле " + Номер;
            r.AddClicked += new RoutedEventHandler(ReleAddClicked);
            r.MyDataChanged += new RoutedEventHandler(MyDataChanged);
            СвободныеРеле.RELES.Children.Add(r);
        }


        /// <summary>
        /// Clicking a free relay adds it to this section; the result of AddRele is not used here.
        /// </summary>
        void ReleAddClicked(object sender, RoutedEventArgs e)
        {
            AddRele((Rele)e.OriginalSource);
        }

        #endregion

        /// <summary>
        /// Selection is raised first, so even a locked section or a blocked configuration still
        /// gets selected by a click on its description.
        /// </summary>
        private void labelComment_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs newEventArgs = new ReleEventArgs(НомерРаздела, SelectEvent, this);
            RaiseEvent(newEventArgs);

            if (Конфигурация.БлокироватьВсеДействия) return;

            if (Bloked) return;

            textBoxComment.Visibility = System.Windows.Visibility.Visible;
            // The text box starts from the stored description, so editing shows the current text
            // and not the placeholder.
            textBoxComment.Text = Описание;
            ВРежимеРедактирования = true;

            // Focus is set about 100 ms later on the UI thread through the dispatcher, after the
            // current mouse-down handling is done; WPF controls may only be touched from their
            // dispatcher's thread.
            ThreadPool.QueueUserWorkItem(a =>
                                            {
                                                Thread.Sleep(100);
                                                textBoxComment.Dispatcher.
                                                    Invoke(new Action(() => textBoxComment.Focus()));
                                            });
        }

        /// <summary>
        /// True while the text box is open; DoneEdit commits only when it is set, which lets Escape
        /// and repeated calls skip saving.
        /// </summary>
        private Boolean ВРежимеРедактирования = false;

        public static readonly RoutedEvent RazdelChangedEvent =
            EventManager.RegisterRoutedEvent("RazdelChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(Razdel));

        public event RoutedEventHandler RazdelChanged
        {
            add { AddHandler(RazdelChangedEvent, value); }
            remove { RemoveHandler(RazdelChangedEvent, value); }
        }

        public static readonly RoutedEvent SimulateClickEvent =
            EventManager.RegisterRoutedEvent("RazdelSimulateClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(Razdel));

        public event RoutedEventHandler RazdelSimulateClick
        {
            add { AddHandler(SimulateClickEvent, value); }
            remove { RemoveHandler(SimulateClickEvent, value); }
        }

        /// <summary>
        /// Raised by DoneEdit with 0 in place of the section number after every committed edit,
        /// even when the text did not change.
        /// </summary>
        public static readonly RoutedEvent CommentChangedEvent =
            EventManager.RegisterRoutedEvent("CommentChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(Razdel));

        public event RoutedEventHandler CommentChanged
        {
            add { AddHandler(CommentChangedEvent, value); }
            remove { RemoveHandler(CommentChangedEvent, value); }
        }

        /// <summary>
        /// The flag is cleared before labelComment.Focus(), because moving focus fires LostFocus on
        /// the text box, which calls DoneEdit again; that second call now returns at once. The text
        /// is cut to 100 characters, so a 120-character entry keeps its first 100, and empty text
        /// clears the description.
        /// </summary>
        private void DoneEdit(object sender, RoutedEventArgs e)
        {
            if (!ВРежимеРедактирования) return;

            ВРежимеРедактирования = false;
            labelComment.Focus();
            textBoxComment.Visibility = System.Windows.Visibility.Collapsed;

            if (textBoxComment.Text != "")
            {
                int i = this.textBoxComment.Text.Length;
                if (i > 100) i = 100;
                Описание = textBoxComment.Text.Substring(0, i);
            }
            else Описание = "";

            RoutedEventArgs newEventArgs = new ReleEventArgs(0, CommentChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        private void textBoxComment_LostFocus(object sender, RoutedEventArgs e)
        {
            this.DoneEdit(sender, e);
        }

        /// <summary>
        /// Enter commits through DoneEdit. Escape clears the edit flag before moving focus, so the
        /// LostFocus that follows finds nothing to commit and the typed text is dropped.
        /// </summary>
        private void textBoxComment_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) 
            {
                this.DoneEdit(sender, null); 
                return;
            }
            if (e.Key == Key.Escape) 
            {
                ВРежимеРедактирования = false;
                labelComment.Focus();
                textBoxComment.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Runs on each Loaded and leaves exactly one MyDataChanged subscription on the relay
        /// stack, so its changes surface as RazdelChanged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again each time the control is shown again, so the handler is taken off
            // first and stays attached once.
            Содержимое.triggerStack.TriggerStackDataChanged -= new RoutedEventHandler(MyDataChanged);
            Содержимое.triggerStack.TriggerStackDataChanged += new RoutedEventHandler(MyDataChanged);
        }
    }
}

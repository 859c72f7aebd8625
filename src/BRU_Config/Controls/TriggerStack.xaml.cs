/*
 * Relays the changes of its TrigerEdit rows upward. A handler on TRStack catches each bubbling
 * TrigerEditDataChanged and raises TriggerStackDataChanged from the stack itself, keeping the
 * relay number. Блокирован is only stored here.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Реле раздела (строки TrigerEdit)
    /// </summary>
    public partial class TriggerStack : UserControl
    {
        /// <summary>
        /// Раздел заблокирован (ставит Razdel.Bloked)
        /// </summary>
        public bool Блокирован;

        /// <summary>
        /// Изменились данные одного из реле стека
        /// </summary>
        public static readonly RoutedEvent TriggerStackDataChangedEvent = EventManager.RegisterRoutedEvent("TriggerStackDataChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TriggerStack));
        public event RoutedEventHandler TriggerStackDataChanged
        {
            add { AddHandler(TriggerStackDataChangedEvent, value); }
            remove { RemoveHandler(TriggerStackDataChangedEvent, value); }
        }

        public TriggerStack()
        {
            InitializeComponent();
            // Attaching the handler to the panel means that rows added later are covered without
            // wiring each one.
            TRStack.AddHandler(TrigerEdit.TrigerEditDataChangedEvent, new RoutedEventHandler(TrigerEditDataChanged));
        }

        private void TrigerEditDataChanged(object sender, RoutedEventArgs e)
        {
            // The cast expects every TrigerEditDataChanged to carry ReleEventArgs. The original
            // event is not marked handled, so it keeps bubbling past the stack as well.
            RoutedEventArgs newEventArgs = new ReleEventArgs(((ReleEventArgs)e).TriggerNumber, TriggerStackDataChangedEvent, this);
            RaiseEvent(newEventArgs);
        }
    }
}

/*
 * Routed event arguments that add a relay trigger number to the routed event and, optionally, to
 * its source, so a bubbling handler can tell which relay raised it.
 */
using System;
using System.Windows;

namespace BRU_Config.Controls
{
    public class ReleEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Set only through the constructors; the parameterless one leaves it 0.
        /// </summary>
        public int TriggerNumber;
        public ReleEventArgs()
            : base()
        {
        }

        public ReleEventArgs(int _triggerNumber, RoutedEvent routedEvent)
            : base()
        {
            TriggerNumber = _triggerNumber;
            this.RoutedEvent = routedEvent;
        }

        public ReleEventArgs(int _triggerNumber, RoutedEvent routedEvent, Object source)
            : base()
        {
            TriggerNumber = _triggerNumber;
            this.RoutedEvent = routedEvent;
            this.Source = source;
        }
    }
}

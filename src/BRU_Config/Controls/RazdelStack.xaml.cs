/*
 * WPF control that lists Razdel items in its ZONES panel and keeps one of them selected. A
 * selection change clears the old item's Selected flag and sets the new one's. It then raises the
 * bubbling NewRazdelSelected event with a ReleEventArgs carrying the section number and the item.
 * Changes come from a click, the ТекущийРаздел setter or the first AddRazdel call. On load, the
 * control walks up the visual tree to find the enclosing BRU, whose БлокироватьВсеДействия flag
 * suppresses click selection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Interaction logic for RazdelStack.xaml
    /// </summary>
    public partial class RazdelStack : UserControl
    {
        BRU Конфигурация;
        Razdel  _ТекущийРаздел;
        #region NewRazdelSelected routed event
        /// <summary>
        /// Registered with bubbling routing, so handlers on ancestors of this control receive the
        /// selection.
        /// </summary>
        public static readonly RoutedEvent NewRazdelSelectedvent
            = EventManager.RegisterRoutedEvent("NewRazdelSelected", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(Rele));

        public event RoutedEventHandler NewRazdelSelected
        {
            add { AddHandler(NewRazdelSelectedvent, value); }
            remove { RemoveHandler(NewRazdelSelectedvent, value); }
        }
        #endregion NewRazdelSelected routed event

        public RazdelStack()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning the item that is already current does nothing and raises no event. Otherwise
        /// the new item is also scrolled into view.
        /// </summary>
        public Razdel ТекущийРаздел
        {
            set
            {
                if (_ТекущийРаздел != value)
                {
                    if (_ТекущийРаздел != null)
                        _ТекущийРаздел.Selected = false;

                    _ТекущийРаздел = value;
                    _ТекущийРаздел.Selected = true;
                    _ТекущийРаздел.BringIntoView();
                    // Create routed event args to be raised.
                    RoutedEventArgs newReleEventArgs = new ReleEventArgs(_ТекущийРаздел.НомерРаздела, NewRazdelSelectedvent, _ТекущийРаздел);
                    // Raise the event, which will bubble up through the visual tree.
                    this.RaiseEvent(newReleEventArgs);

                }

            }
            get
            {
                return _ТекущийРаздел;
            }

        }
        /// <summary>
        /// Subscribes to the item's click and comment events before adding it. The first item added
        /// becomes current and raises NewRazdelSelected, but unlike the setter it is not scrolled
        /// into view.
        /// </summary>
        public void AddRazdel(Razdel Раздел)
        {
            Раздел.Select += new RoutedEventHandler(RazdelSelectClicked);
            Раздел.CommentChanged += new RoutedEventHandler(CommentChanged);
            ZONES.Children.Add(Раздел);
            if (_ТекущийРаздел == null)
            {
                _ТекущийРаздел = Раздел;
                _ТекущийРаздел.Selected = true;
                // Create routed event args to be raised.
                RoutedEventArgs newReleEventArgs = new ReleEventArgs(Раздел.НомерРаздела, NewRazdelSelectedvent, Раздел);
                // Raise the event, which will bubble up through the visual tree.
                this.RaiseEvent(newReleEventArgs);
            }

        }
        /// <summary>
        /// Конфигурация is assigned in UserControl_Loaded, so this check depends on the control
        /// having found its BRU ancestor. e.Source is the clicked Razdel.
        /// </summary>
        void RazdelSelectClicked(Object sender, RoutedEventArgs e)
        {
            if (Конфигурация.БлокироватьВсеДействия)
                return;
            Razdel НовыйРаздел = (Razdel)e.Source;
            ТекущийРаздел = НовыйРаздел;
        }
        /// <summary>
        /// Re-raises NewRazdelSelected for the current section, whichever item's comment changed,
        /// so listeners refresh from the current one.
        /// </summary>
        void CommentChanged(Object sender, RoutedEventArgs e)
        {
            // Create routed event args to be raised.
            RoutedEventArgs newReleEventArgs = new ReleEventArgs(_ТекущийРаздел.НомерРаздела, NewRazdelSelectedvent, _ТекущийРаздел);
            // Raise the event, which will bubble up through the visual tree.
            this.RaiseEvent(newReleEventArgs);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped at design time. If no BRU ancestor is found at run time, Конфигурация stays
            // null.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                DependencyObject НашаФорма = VisualTreeHelper.GetParent(this);
                while (!(НашаФорма is BRU) && (НашаФорма != null))
                    НашаФорма = VisualTreeHelper.GetParent(НашаФорма);
                if (НашаФорма != null)
                    Конфигурация = (BRU)НашаФорма;
            }
        }
  
    }
}

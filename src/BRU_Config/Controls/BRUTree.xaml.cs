/*
 * A user control that switches delay entry between seconds and minutes: either header button flips
 * РежимВводаЗадержки, whose setter relabels ReleH3 and pushes the mode to each TrigerEdit in
 * triggerStack.TRStack.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRU_Config.Controls
{
    /// <summary>
    /// Логика взаимодействия для BRUTree.xaml
    /// </summary>
    public partial class BRUTree : UserControl
    {
        E_РежимВводаЗадержки _РежимВводаЗадержки;

        /// <summary>
        /// The setter reaches only the editors present in TRStack when it runs. Each child is cast
        /// to TrigerEdit, so a child of any other type throws.
        /// </summary>
        public E_РежимВводаЗадержки РежимВводаЗадержки
        {
            get
            {
                return _РежимВводаЗадержки;
            }
            set
            {
                _РежимВводаЗадержки = value;

                if (_РежимВводаЗадержки == E_РежимВводаЗадержки.секунды)
                {
                    ReleH3.Content = "сек";
                }
                else
                {
                    ReleH3.Content = "М:C";
                }

                foreach (TrigerEdit item in triggerStack.TRStack.Children)
                {
                    item.РежимВводаЗадержки = _РежимВводаЗадержки;
                }
            }
        }

        public BRUTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Toggles the mode: секунды becomes минуты, and any other mode becomes секунды.
        /// ReleH2_Click does exactly the same.
        /// </summary>
        private void ReleH3_Click(object sender, RoutedEventArgs e)
        {
            if (РежимВводаЗадержки == E_РежимВводаЗадержки.секунды)
            {
                РежимВводаЗадержки = E_РежимВводаЗадержки.минуты;
                return;
            }

            РежимВводаЗадержки = E_РежимВводаЗадержки.секунды;
            return;
        }

        private void ReleH2_Click(object sender, RoutedEventArgs e)
        {
            if (РежимВводаЗадержки == E_РежимВводаЗадержки.секунды)
            {
                РежимВводаЗадержки = E_РежимВводаЗадержки.минуты;
                return;
            }

            РежимВводаЗадержки = E_РежимВводаЗадержки.секунды;
            return;
        }
    }
}

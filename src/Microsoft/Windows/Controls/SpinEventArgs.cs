using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Spin event args.
    /// </summary>
    public class SpinEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Gets the direction of the spin
        /// </summary>
        public SpinDirection Direction { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpinEventArgs"/> class.
        /// </summary>
        /// <param name="direction">The direction.</param>
        public SpinEventArgs(SpinDirection direction)
        {
            // The parameterless base constructor is used, so RoutedEvent must be assigned before
            // these args are raised.
            Direction = direction;
        }
    }
}

using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Command shortcuts for a Calculator.
    /// </summary>
    public static class CalculatorCommands
    {
        /// <summary>
        /// Notification that the numeric keypad button has been clicked.
        /// </summary>
        public static RoutedCommand CalculatorButtonClick
        {
            get { return _calculatorButtonClickCommand; }
        }

        /// <summary>
        /// A single static instance, so every binding and the getter share the same command object.
        /// </summary>
        private static RoutedCommand _calculatorButtonClickCommand = new RoutedCommand();
    }
}

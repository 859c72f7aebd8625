using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Microsoft.Windows.Controls.Core.Converters
{
  /// <summary>
  /// Provides for time conversion from <see
  /// cref="TimeFormat" /> to <see cref="DateTimeFormat"
  /// />.
  /// </summary>
  public class TimeFormatToDateTimeFormatConverter : IValueConverter
  {
    #region public object Convert(object value, Type targetType, object parameter, CultureInfo culture)

    /// <summary>
    /// Converts a value.
    /// </summary>
    /// <param name="value">The value produced by the binding
    /// source.</param>
    /// <param name="targetType">The type of the binding
    /// target property.</param>
    /// <param name="parameter">The converter parameter to
    /// use.</param>
    /// <returns>A converted value.</returns>
    public object Convert(object value, Type targetType, object parameter,CultureInfo culture)
    {
      // Unboxing assumes value is a boxed TimeFormat. Null throws NullReferenceException, and any
      // other type throws InvalidCastException.
      switch ((TimeFormat)value)
      {
        case TimeFormat.Custom: 
            return DateTimeFormat.Custom;

        case TimeFormat.ShortTime:
            return DateTimeFormat.ShortTime;

        case TimeFormat.LongTime:
            return DateTimeFormat.LongTime;

        // Any TimeFormat value not listed above maps to ShortTime instead of failing.
        default: return DateTimeFormat.ShortTime;
      }
    }

    #endregion    

    #region public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)

    /// <summary>
    /// Converts a value.
    /// </summary>
    /// <param name="value">The value that is produced by the
    /// binding target.</param>
    /// <param name="targetType">The type to convert
    /// to.</param>
    /// <param name="parameter">The converter parameter to
    /// use.</param>
    /// <returns>A converted value.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Conversion is one-way only. A two-way binding using this converter fails when the target
      // writes back.
      throw new NotSupportedException();
    }

    #endregion
  }
}

/*
 * Converts long values between microseconds and milliseconds in both directions.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Converts a long from microSeconds to miliSeconds
    /// </summary>
    [ValueConversion(typeof(long), typeof(long))]
    public class MicroToMilliSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Integer division truncates toward zero, so 1999 µs gives 1 ms, and converting that
            // back yields 1000, not 1999.
            return (long)value / 1000L;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (long)value * 1000L;
        }
    }
}

/*
 * WPF binding converter that picks a foreground brush: a boxed false gives a new brush in the
 * system gray-text color, and true, null or any non-bool value gives the control-text color.
 * Converting back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Sympholight.Common.Converters
{
    [ValueConversion(typeof(bool), typeof(SolidColorBrush))]
    public class BoolToForegroundSystemColorsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value is bool) && !((bool)value))
            {
                return new SolidColorBrush(SystemColors.GrayTextColor);
            }
            return new SolidColorBrush(SystemColors.ControlTextColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}

/*
 * Negates a bool in both directions, so a binding can enable or show something exactly when a flag
 * is false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Inverts a boolean
    /// </summary>
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws InvalidCastException for null or non-bool input.
            return ((bool)value) == false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((bool)value) == false;
        }
    }
}

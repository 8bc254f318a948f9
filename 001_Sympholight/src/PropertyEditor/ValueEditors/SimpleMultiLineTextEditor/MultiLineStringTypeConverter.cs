/*
 * Converts between a MultiLineString and its Text string for WPF bindings: the forward direction
 * unwraps the text (null stays null) and the backward direction wraps the string in a new
 * MultiLineString.
 */
using System;
using System.Windows.Data;

namespace Sympholight.PropertyEditor.ValueEditors.SimpleMultiLineTextEditor
{
    /// <summary>Defines a value converter for the <see cref="MultiLineString" /> type.</summary>
    public sealed class MultiLineStringTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((MultiLineString)value)?.Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = (string)value;
            if (s != null)
            {
                return new MultiLineString(s);
            }

            // A null string still produces a MultiLineString rather than null.
            return new MultiLineString(null);
        }
    }
}

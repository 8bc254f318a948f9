/*
 * Maps a positive value to a slider position on a logarithmic axis, and maps the position back by
 * exponentiation.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sympholight.Timeline
{
    [ValueConversion(typeof(double), typeof(double))]
    public class ScaleSliderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of 1 gives 0 and e gives -1; 0 gives positive infinity and negative values
            // give NaN.
            return -Math.Log((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Exp(-((double)value));
        }
    }
}

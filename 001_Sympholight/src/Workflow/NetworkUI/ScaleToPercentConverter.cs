/*
 * Converts a double scale value to a whole number by multiplying with a factor from OF.iqe, and
 * converts back by dividing by another OF.iqe factor.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using A;

namespace Sympholight.Workflow.NetworkUI
{
    public class ScaleToPercentConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The int cast truncates toward zero, so a product of 150.7 becomes 150, and
            // ConvertBack cannot restore the dropped fraction.
            return (double)((int)((double)value * OF.iqe(17462)));
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value / OF.iqe(17470);
        }
    }
}

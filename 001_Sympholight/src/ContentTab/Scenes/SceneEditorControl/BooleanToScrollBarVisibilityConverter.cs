/*
 * Turns a bool binding into a ScrollBarVisibility. A boxed false gives one OF.IQ visibility, and
 * anything else, including true, null or a non-bool, gives the other. Converting back is not
 * supported and always throws.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using A;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    [ValueConversion(typeof(bool), typeof(ScrollBarVisibility))]
    public class BooleanToScrollBarVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value is bool) && ((bool)value == false))
                return (ScrollBarVisibility)OF.IQ(85791);
            return (ScrollBarVisibility)OF.IQ(85795);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException(MF.IQ(89423));
        }
    }
}

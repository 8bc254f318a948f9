/*
 * Converts a live flag into a text foreground: a live item gets a theme asset resource key, and
 * any other item gets gray. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public class ConvertIsLiveToFontColor : IValueConverter
    {
        public object Convert(object value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // The unboxing cast throws when value is null or is not a bool.
            if ((bool)value)
            {
                return AssetResourceKeys.ControlForegroundNormalBrushKey;
            }
            return Brushes.Gray;
        }

        public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            throw new NotSupportedException();
        }
    }
}

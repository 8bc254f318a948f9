using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// Class that defines a convertor that expects a boolean bound to a font color
    /// </summary>
    public class ConvertIsLiveToFontColor : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws if the bound value is null or not a bool.
            if ((bool)value)
            {
                // Live items return a resource key for the theme's normal foreground, not a brush;
                // items that are not live get a fixed gray brush.
                return ActiproSoftware.Windows.Themes.AssetResourceKeys.ControlForegroundNormalBrushKey;
            }
            else
            {
                return Brushes.Gray;
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Used one-way only; a colour cannot be turned back into a live state.
            throw new NotSupportedException();
        }
    }
}

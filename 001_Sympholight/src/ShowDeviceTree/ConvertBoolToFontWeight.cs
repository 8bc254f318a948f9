using System;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// Class that defines a convertor that expects a boolean bound to a fontweight
    /// </summary>
    public partial class ConvertBoolToFontWeight : IValueConverter
    {
        /// <summary>
        /// A true flag shows the entry in bold, anything else in the normal weight.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool flag && flag ? FontWeights.Bold : FontWeights.Normal;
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
            // Bindings here are one-way only; reading the font weight back into a bool is not
            // supported.
            throw new NotSupportedException();
        }
    }
}

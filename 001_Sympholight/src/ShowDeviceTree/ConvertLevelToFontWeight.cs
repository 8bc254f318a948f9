using System;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// Class that defines a convertor that expects a level bound to a fontweight
    /// </summary>
    public class ConvertLevelToFontWeight : IValueConverter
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
            // A null or zero value has to be checked first, because unboxing null to int throws.
            // Level 0 is bold and every deeper level is normal.
            if (value != null && (int)value == 0) //depth 0 = show, so we bold it
            {
                return FontWeights.Bold;
            }
            else
            {
                return FontWeights.Normal;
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
            // Used one-way only; a font weight cannot be turned back into a tree level.
            throw new NotSupportedException();
        }
    }
}

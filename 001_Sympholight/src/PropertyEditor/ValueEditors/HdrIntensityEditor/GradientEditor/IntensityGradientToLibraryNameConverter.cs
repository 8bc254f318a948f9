using Torverex.Scripting.Compatibility;
using System;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.GradientEditor
{
    /// <summary>
    /// Retrieving the library name for a <see cref="IntensityGradient"/>.
    /// </summary>
    public class IntensityGradientToLibraryNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts the intensity gradient to its corresponding library name.
        /// </summary>
        /// <param name="value">The value fed in by the binding engine.</param>
        /// <param name="targetType">The target type to convert to.</param>
        /// <param name="parameter">The conversion parameter to use.</param>
        /// <param name="culture">The culture to use for encoding.</param>
        /// <returns>The transformed value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetLibraryName(value, targetType);
        }

        /// <summary>
        /// Converts the value fed back from the target the same way as <see cref="Convert"/>.
        /// </summary>
        /// <param name="value">The value fed back from the target.</param>
        /// <param name="targetType">The target type to convert from.</param>
        /// <param name="parameter">The conversion parameter to use.</param>
        /// <param name="culture">The culture to use for encoding.</param>
        /// <returns>The transformed value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack runs the same lookup, so it only yields a name when the value fed back
            // is itself an IntensityGradient; a string coming back gives UnsetValue.
            return GetLibraryName(value, targetType);
        }

        private object GetLibraryName(object value, Type targetType)
        {
            object result = null;
            // A null value gives UnsetValue, so the binding falls back to its fallback value
            // instead of showing an empty name.
            if (value == null)
            {
                result = DependencyProperty.UnsetValue;
            }
            else if (typeof(string) == targetType && value is IntensityGradient)
            {
                // A gradient with no library name shows the custom label, so any gradient bound to
                // a string target always gets some text.
                result = IntensityGradientLibrary.Instance.GetName((IntensityGradient)value) ?? Strings.CustomIntensityGradientIdentifier;
            }
            else
            {
                // Other target types or value types also give UnsetValue rather than throwing.
                result = DependencyProperty.UnsetValue;
            }
            return result;
        }
    }
}

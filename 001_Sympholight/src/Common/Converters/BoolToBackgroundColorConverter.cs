namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

/// <summary>
/// Class BoolToBackgroundColorConverter.
/// </summary>
[ValueConversion(typeof(bool), typeof(SolidColorBrush))]
public class BoolToBackgroundColorConverter : IValueConverter
{
    /// <summary>
    /// Modifies the source data before passing it to the target for display in the UI.
    /// </summary>
    /// <param name="value">The source data being passed to the target.</param>
    /// <param name="targetType">The <see cref="T:System.Type" /> of data expected by the target dependency property.</param>
    /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
    /// <param name="culture">The culture of the conversion. Defaults to <see cref="F:System.Windows.Data.Binding.DefaultConverterCulture" /> if the value is <see langword="null" />. The <see cref="T:System.Globalization.CompareInfo" /> provides language-specific casing and ordering rules for linguistically correct string comparisons and provides language-sensitive text operations.</param>
    /// <returns>The value to be passed to the target dependency property.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only an actual false gives a transparent brush. True, null and any non-bool value give
        // light blue.
        if (value is bool && !(bool)value)
        {
            // A new brush is created on every call, so the result is never frozen or shared.
            return new SolidColorBrush(color: Colors.Transparent);
        }

        return new SolidColorBrush(color: Colors.LightBlue);
    }

    /// <summary>
    /// Modifies the target data before passing it to the source object. This method is called only in <see cref="F:System.Windows.Data.BindingMode.TwoWay" /> bindings.
    /// </summary>
    /// <param name="value">The target data being passed to the source.</param>
    /// <param name="targetType">The <see cref="T:System.Type" /> of data expected by the source object.</param>
    /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
    /// <param name="culture">The culture of the conversion. Defaults to <see cref="F:System.Windows.Data.Binding.DefaultConverterCulture" /> if the value is <see langword="null" />. The <see cref="T:System.Globalization.CompareInfo" /> provides language-specific casing and ordering rules for linguistically correct string comparisons and provides language-sensitive text operations.</param>
    /// <returns>The value to be passed to the source object.</returns>
    /// <exception cref="T:System.NotSupportedException">This method is not supported.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The converter is one-way and cannot be used in TwoWay bindings.
        throw new NotSupportedException(message: CommonStrings.BoolToBackgroundColorConverter_Message);
    }
}

namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

/// <inheritdoc />
/// <summary>
/// Converts Boolean type to Visibility property.
/// </summary>
[ValueConversion(typeof(bool), typeof(Visibility))]
public class BooleanToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Property HiddenValue.
    /// </summary>
    /// <value>Hidden Visibility.</value>
    private Visibility _hiddenValue = Visibility.Collapsed;

    /// <summary>
    /// Gets or sets the hidden value.
    /// </summary>
    /// <value>The hidden value.</value>
    public Visibility HiddenValue
    {
        get => _hiddenValue;
        set => _hiddenValue = value;
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts false to Visibility.collapsed and true to Visibility.Visible.
    /// </summary>
    /// <param name="value"/>
    /// <param name="targetType"/>
    /// <param name="parameter"/>
    /// <param name="culture"/>
    /// <returns>Visibility type.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null and non-bool input count as false, which gives HiddenValue.
        var isVisible = value as bool? ?? false;

        // HiddenValue defaults to Collapsed. It can be set to Hidden to keep the layout space.
        return isVisible ? Visibility.Visible : HiddenValue;
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts back.
    /// </summary>
    /// <param name="value"/>
    /// <param name="targetType"/>
    /// <param name="parameter"/>
    /// <param name="culture"/>
    /// <returns>Boolean value.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var val = value as Visibility?;

        // Only Visible maps back to true. Hidden, Collapsed and non-Visibility input give false.
        return (val ?? default(Visibility)) == Visibility.Visible;
    }
}

namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

/// <summary>
/// One-way converter from color to brush.
/// </summary>
[ValueConversion(typeof(Color), typeof(Brush))]
public class ColorToBrushConverter : IValueConverter
{
    /// <summary>
    /// <c>true</c> if should ignore the alpha channel, <c>false</c> otherwise.
    /// </summary>
    /// <value><c>true</c> if ignore alpha channel; otherwise, <c>false</c>.</value>
    private bool _ignoreAlphaChannel;

    /// <summary>
    /// Gets or sets a value indicating whether [ignore alpha channel].
    /// </summary>
    /// <value><c>true</c> if [ignore alpha channel]; otherwise, <c>false</c>.</value>
    public bool IgnoreAlphaChannel
    {
        get => _ignoreAlphaChannel;
        set => _ignoreAlphaChannel = value;
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts a color to a brush.
    /// </summary>
    /// <returns>A <see cref="SolidColorBrush"/> representation of a color.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Color color)
        {
            if (IgnoreAlphaChannel)
            {
                // Color.FromRgb sets alpha to 255, so the brush is fully opaque.
                return new SolidColorBrush(color: Color.FromRgb(r: color.R, g: color.G, b: color.B));
            }
            else
            {
                return new SolidColorBrush(color: color);
            }
        }
        else
        {
            // UnsetValue makes the binding fall back to the target's default or FallbackValue.
            return DependencyProperty.UnsetValue;
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts a color to a brush.
    /// </summary>
    /// <returns>A <see cref="Color"/> representation of a brush.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is SolidColorBrush brush)
        {
            // Only a SolidColorBrush converts back. Other brush types give UnsetValue.
            return brush.Color;
        }
        else
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

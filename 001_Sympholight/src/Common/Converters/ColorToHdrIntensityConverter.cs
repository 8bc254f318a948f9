namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;

/// <summary>
/// One-way converter from color to HdrIntensity.
/// </summary>
[ValueConversion(typeof(Color), typeof(HdrIntensity))]
public class ColorToHdrIntensityConverter : IValueConverter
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
    /// Converts a color to a B from Hdr.
    /// </summary>
    /// <returns>A <see cref="HdrIntensity"/> representation of a color.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Color color)
        {
            if (IgnoreAlphaChannel)
            {
                // Only the blue channel is read as brightness, scaled to 0 through 1. For example,
                // B = 128 gives about 0.502.
                return new HdrIntensity(brightness: color.B / 255f);
            }
            else
            {
                var brightness = color.B / 255f;

                var alpha = color.A / 255f;

                // Alpha, scaled to 0 through 1, is passed as the intensity factor.
                return new HdrIntensity(brightness: brightness, factor: alpha);
            }
        }
        else
        {
            return DependencyProperty.UnsetValue;
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts a HdrIntensity to a Color.
    /// </summary>
    /// <returns>A <see cref="Color"/> representation of a <see cref="HdrIntensity"/>.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is HdrIntensity intensity)
        {
            return intensity.ToColor();
        }
        else
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

/// <inheritdoc />
/// <summary>
/// Converts Colors to hexadecimal values.
/// </summary>
[ValueConversion(typeof(Color), typeof(string))]
public class ColorToHexStringConverter : IValueConverter
{
    /// <inheritdoc />
    /// <summary>
    /// Converts a string to a color.
    /// </summary>
    /// <returns>A <see cref="Color"/> representation of a hex string in the format a RGBA.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Convert and ConvertBack share one implementation that switches on the input type, so
        // either direction accepts a Color or a string.
        return ConvertImpl(value: value);
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts a string to a color.
    /// </summary>
    /// <returns>A <see cref="Color"/> representation of a hex string in the format RGB.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ConvertImpl(value: value);
    }

    private static object ConvertImpl(object value)
    {
        var retVal = DependencyProperty.UnsetValue;

        if (value is string src)
        {
            // Only the nine-character "#AARRGGBB" form is parsed. For example, "#80FF0000" gives A
            // = 128, R = 255, G = 0, B = 0.
            if (src.Length == 9 && src.StartsWith(value: "#", comparisonType: StringComparison.CurrentCulture))
            {
                try
                {
                    var alpha = byte.Parse(s: src.Substring(startIndex: 1, length: 2), style: NumberStyles.AllowHexSpecifier);
                    var r = byte.Parse(s: src.Substring(startIndex: 3, length: 2), style: NumberStyles.AllowHexSpecifier);
                    var g = byte.Parse(s: src.Substring(startIndex: 5, length: 2), style: NumberStyles.AllowHexSpecifier);
                    var b = byte.Parse(s: src.Substring(startIndex: 7, length: 2), style: NumberStyles.AllowHexSpecifier);

                    retVal = Color.FromArgb(a: alpha, r: r, g: g, b: b);
                }
                catch (Exception)
                {
                }
            }
        }
        else if (value is Color color)
        {
            // A Color without a color context is written straight from its 8-bit channels.
            if (color.ColorContext == null)
            {
                return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
            }

            var nativeColorArray = color.GetNativeColorValues();

            if (nativeColorArray == null || nativeColorArray.Length != 4)
            {
                return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
            }

            // For context-based colours the first three native values are scaled by 255 and cast
            // to byte. Alpha still comes from color.A.
            return $"#{color.A:X2}{(byte)(nativeColorArray[0] * 255f):X2}{(byte)(nativeColorArray[1] * 255f):X2}{(byte)(nativeColorArray[2] * 255f):X2}";
        }
        else
        {
            // Any input that is neither a string nor a Color, including null, throws.
            throw new NotImplementedException(message: CommonStrings.Source_not_string);
        }

        return retVal;
    }
}

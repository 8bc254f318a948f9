namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Converts an angle in radians (as the model stores it) to degrees for display, and degrees
/// back to radians. Values are returned as double; null stays null.
/// </summary>
public class RadiantToDegreeConverter : IValueConverter
{
    /// <summary>
    /// Radians to degrees.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;
        return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * 180.0 / Math.PI;
    }

    /// <summary>
    /// Degrees to radians.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;
        return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * Math.PI / 180.0;
    }
}

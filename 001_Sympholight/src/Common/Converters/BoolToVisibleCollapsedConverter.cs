namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Converts a bool to Collapsed if bool is false.
/// </summary>
public class BoolToVisibleCollapsedConverter : IValueConverter
{
    /// <inheritdoc />
    /// <summary>
    /// Converts Convert.
    /// </summary>
    /// <param name="value"/>
    /// <param name="targetType"/>
    /// <param name="parameter"/>
    /// <param name="culture"/>
    /// <returns>Visibility.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only an actual false collapses. Null and non-bool input stay Visible.
        if (value is bool flag)
        {
            if (!flag)
            {
                return Visibility.Collapsed;
            }
        }

        return Visibility.Visible;
    }

    /// <inheritdoc />
    /// <summary>
    /// Converts back.
    /// </summary>
    /// <param name="value"/>
    /// <param name="targetType"/>
    /// <param name="parameter"/>
    /// <param name="culture"/>
    /// <returns>boolean.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Hidden and Collapsed both map back to false.
        return value is Visibility visibility && visibility == Visibility.Visible;
    }
}

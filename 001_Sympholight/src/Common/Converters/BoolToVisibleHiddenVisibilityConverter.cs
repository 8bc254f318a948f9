namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

/// <inheritdoc />
/// <summary>
/// Converts a bool to Hidden if bool is false.
/// </summary>
public class BoolToVisibleHiddenVisibilityConverter : MarkupExtension, IValueConverter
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
        // Unlike the collapsed variant, false gives Hidden, which keeps the element's layout
        // space.
        if (value is bool)
        {
            var flag = (bool)value;

            if (!flag)
            {
                return Visibility.Hidden;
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
        return value is Visibility visibility && visibility == Visibility.Visible;
    }

    /// <inheritdoc />
    /// <summary>
    /// Provides value.
    /// </summary>
    /// <param name="serviceProvider"/>
    /// <returns>Provided value.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // As a markup extension, the converter can be used inline in XAML. Each use creates its
        // own instance.
        return this;
    }
}

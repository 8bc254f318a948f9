using System;
using System.Globalization;
using System.Windows.Data;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl;

/// <summary>Convert a device item to a width, depending on whether it is a DALI category.</summary>
public class TypeToWidthConverter : IValueConverter
{
    /// <summary>
    ///   Converts a value.
    /// </summary>
    /// <param name="value">The value that is produced by the binding target.</param>
    /// <param name="targetType">The type to convert to.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>
    ///   A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // DALI category entries take the narrow width of 13; every other value, null included,
        // gets 29.
        if (value is ViewModel.DeviceCategory { IsDaliCategory: true })
        {
            return 13d;
        }

        return 29d;
    }

    /// <summary>
    ///   Not supported; this converter is one-way only.
    /// </summary>
    /// <param name="value">The value that is produced by the binding target.</param>
    /// <param name="targetType">The type to convert to.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>
    ///   Never returns.
    /// </returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any binding that writes back through this converter throws.
        throw new NotSupportedException("This converter is one-way only");
    }
}

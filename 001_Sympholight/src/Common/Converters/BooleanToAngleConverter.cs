namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;
using Sympholight.Properties;

/// <summary>
/// Converts true or false values to a corresponding rotation angle value.
/// </summary>
/// <remarks>
/// <para>
/// This rotation converter will convert true to 30 degrees counter-clockwise and false to 30 degrees clockwise. This is useful
/// when you want to rotate an object one way or rotate it the other way depending on the value of some data object.
/// </para>
/// </remarks>
public class BooleanToAngleConverter : IValueConverter
{
    /// <inheritdoc />
    /// <summary>
    /// Converts a boolean into a rotation angle.
    /// </summary>
    /// <param name="value"/>
    /// <param name="targetType"/>
    /// <param name="parameter"/>
    /// <param name="culture"/>
    /// <returns>Numerical value corresponding to angle.</returns>
    /// <exception cref="System.ArgumentNullException">value</exception>
    /// <remarks>
    /// <para>
    /// Converts true to <b>30</b> and false to <b>-30</b>. The angles represent degrees, counterclockwise and clockwise respectively.
    /// </para>
    /// </remarks>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A boxed int of 30 or -30 is returned, not a double.
        if (value is bool boolVal)
        {
            if (boolVal)
            {
                return 30;
            }
            else
            {
                return -30;
            }
        }

        // Null and non-bool input both raise ArgumentNullException.
        throw new ArgumentNullException(paramName: nameof(value), message: Resources.BooleanToAngleConverter_Error);
    }

    // Invoked when a property changes the data object but does not change the data target.
    // Occurs when you use the TwoWay or OneWayToSource binding modes.

    /// <inheritdoc />
    /// <summary>
    /// Converts back.
    /// </summary>
    /// <exception cref="System.NotImplementedException">Method not implemented.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

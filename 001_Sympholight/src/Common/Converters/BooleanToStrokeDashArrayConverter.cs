namespace Sympholight.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Sympholight.Workflow.NetworkUI;

/// <summary>
/// Interactions logic for the Boolean to Stroke Dash Array Converter.
/// </summary>
public class BooleanToStrokeDashArrayConverter : IMultiValueConverter
{
    /// <inheritdoc />
    /// <summary>
    /// Converts.
    /// </summary>
    /// <param name="values"/>
    /// <param name="targetType"/>
    /// <param name="parameter"/>
    /// <param name="culture"/>
    /// <returns>Object dash.</returns>
    /// <exception cref="System.Exception">Dash Data Source does not have a dash and gap length set</exception>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var dash = new DoubleCollection();

        // Boolean
        var dashState = (bool)values[0];

        // Dash Data Source
        if (values[1] is CurvedArrow _)
        {
            if (!dashState)
            {
                // An empty collection draws a solid line.
                return dash;
            }

            // Dash and gap are each 4 units of stroke thickness.
            dash.Add(value: 4);
            dash.Add(value: 4);

            return dash;
        }

        throw new Exception(message: "Dash Data Source does not have a dash and gap length set");
    }

    /// <summary>
    /// Converts back.
    /// </summary>
    /// <exception cref="System.NotImplementedException"></exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

using System;
using System.Windows.Data;
using System.Globalization;

namespace Sympholight.Timeline.View
{


 /// <summary>
 /// Two-way inverter; value must be a bool or the cast throws.
 /// </summary>
 public class InvertBooleanConverter : IValueConverter
 {
 /// <summary>
 /// Inverts the given boolean.
 /// </summary>
 /// <param name="value">Variable to convert.</param>
 /// <param name="targetType">Type that <c>value</c> will be converted to.</param>
 /// <param name="parameter">Some parameter we don't need in this case.</param>
 /// <param name="culture">Cultural setting we don't need in this case either.</param>
 public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
 {
 // Null or a non-bool value throws when cast.
 return ((bool)value) != true;
 }

 /// <summary>
 /// Inverts the given boolean.
 /// </summary>
 /// <param name="value">Variable to convert.</param>
 /// <param name="targetType">Type that <c>value</c> will be converted to.</param>
 /// <param name="parameter">Some parameter we don't need in this case.</param>
 /// <param name="culture">Cultural setting we don't need in this case either.</param>
 public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
 {
 return ((bool)value) != true;
 }
 }

}

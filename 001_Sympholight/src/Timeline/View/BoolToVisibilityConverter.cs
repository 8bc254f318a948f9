using System;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Converter to collapse an element when its Value-Property is false.
 /// </summary>
 [ValueConversion(typeof(bool), typeof(Visibility))]
 public class BoolToVisibilityConverter : IValueConverter
 {
 public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 // Only a real false collapses; null and non-bool values stay visible.
 if (value is bool)
 {
 //collapse the element if the Value-Property is set to false. 
 if ((bool)value == false)
 {
 return Visibility.Collapsed;
 }
 }
 //otherwise leave the element visible.
 return Visibility.Visible;
 }


 public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 throw new NotSupportedException("BodyTitleToTitleConverter can only be used OneWay.");
 }
 }

}

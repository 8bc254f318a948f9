/*
 * Converts long microsecond values to milliseconds for display and back, dividing by 1000 one way
 * and multiplying by 1000 the other.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.Timeline.View
{

    [ValueConversion(typeof(long), typeof(long))]
 public class MicroToMilliSecondsConverter : IValueConverter
 {

 public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 // Integer division truncates toward zero, so 1999 becomes 1 and converts back to 1000, dropping
 // the sub-millisecond part.
 return (long)value / 1000;
 }

 public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 return (long)value * 1000;
 }
 }

}

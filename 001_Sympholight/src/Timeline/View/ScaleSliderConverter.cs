using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Converts a scale to a logarithmic slider value and back.
 /// </summary>
 [ValueConversion(typeof(double), typeof(double))]
 public class ScaleSliderConverter : IValueConverter
 {
 public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 // A scale of 1 maps to 0 and a scale of e to -1, so larger scales move the slider down. A scale
 // of zero or less gives infinity or NaN.
 return -Math.Log((double)value);
 }

 public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
 {
 // Inverse of Convert, so Exp(-(-Log s)) returns s.
 return Math.Exp(-(double)value);
 }
 }

}

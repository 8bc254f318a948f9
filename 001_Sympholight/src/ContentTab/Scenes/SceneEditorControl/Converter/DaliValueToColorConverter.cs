/*
 * Picks the swatch colour for a DALI channel in the scene editor by turning its colour mode and
 * level into a scRGB brush. Temperature channels go through a black-body lookup, hue-based, XY and
 * undefined modes through an HSL conversion, and other modes become a gray level; anything that is
 * not a lit channel gets plain gray.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Converter
{
    [ValueConversion(typeof(double), typeof(Brush))]
    public class DaliValueToColorConverter : IMultiValueConverter
    {
        public DaliValueToColorConverter()
        {
        }
        /// <summary>
        /// Returns a lamp-colour brush only for a two-value binding whose first value is a
        /// DALI channel; any other input gives gray.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = Colors.Gray;
            if (value.Length == 2)
            {
                if (value[0] is DaliChannel ballast)
                {
                    // Levels below 0.01 keep the gray fallback.
                    if (ballast.ValueInternal.Value >= 0.01)
                    {
                        Double r, g, b;
                        switch (ballast.ColorType)
                        {
                            case DaliBallastColorType.Temperature:
                                uint rgb = DaliGeneric.BlackBodyColorTemperatureKelvinToArgb((uint)ballast.Temperature, DaliGeneric.MaxArcLevel);
                                // Unpacks the red, green and blue bytes of the returned ARGB word
                                // into 0..1; for example 0xFFAA55 gives r 1.0, g about 0.667, b
                                // about 0.333.
                                r = ((rgb >> 16) & 0xFF) / 255.0;
                                g = ((rgb >> 8) & 0xFF) / 255.0;
                                b = (rgb & 0xFF) / 255.0;
                                break;
                            case DaliBallastColorType.Undefined:
                            case DaliBallastColorType.HueAndSaturation:
                            case DaliBallastColorType.XY:
                                // Hue is divided by 360, and saturation and level by 100, to give
                                // fractions; the fourth output is discarded.
                                DaliGeneric.HslToRgbw(ballast.Hue / 360.0, ballast.Saturation / 100.0, ballast.ValueInternal.Value / 100.0, out r, out g, out b, out _);
                                break;
                            default:
                                // A level of 50 gives 0.5 on all three channels, a mid gray.
                                var c = (ballast.ValueInternal.Value / 100.0);
                                r = c;
                                g = c;
                                b = c;
                                break;
                        }
                        // Alpha is fixed at 1, so the swatch is always opaque.
                        color = Color.FromScRgb(1f,(float) r,(float) g,(float) b);
                    }
                }
            }
            return new SolidColorBrush(color);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
 
    }
}

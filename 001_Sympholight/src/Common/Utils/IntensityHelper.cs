/*
 * Turns scalar intensity values into WPF greys: a single intensity becomes a grey color, and an
 * intensity gradient becomes a left-to-right linear brush of grey stops.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Common.Utils
{
    public static class IntensityHelper
    {
        /// <summary>
        /// The intensity goes into all three channels, giving a grey with the given alpha. Values
        /// outside 0..1 are clamped before the byte cast.
        /// </summary>
        public static Color ToColor(this HdrIntensity hdrIntensity)
        {
            return Color.FromArgb(
                ToChannel(hdrIntensity.A),
                ToChannel(hdrIntensity.I),
                ToChannel(hdrIntensity.I),
                ToChannel(hdrIntensity.I));
        }

        private static byte ToChannel(double value)
        {
            // Clamps to 0..1 and then truncates: 1.5 gives 255, -0.2 gives 0, and 0.5 gives 127
            // because 127.5 is cut, not rounded.
            return (byte)(Math.Max(0.0, Math.Min(1.0, value)) * 255);
        }

        public static LinearGradientBrush ToLinearGradientBrush(this IntensityGradient intensityGradient)
        {
            LinearGradientBrush brush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0.5),
                EndPoint = new Point(1, 0.5)
            };

            HdrIntensity[] colors;
            float[] positions;
            // CopyTo yields parallel arrays; the loop is bounded by the colors array, so each
            // color pairs with the position at the same index.
            intensityGradient.CopyTo(out colors, out positions);

            for (int i = 0, length = colors.Length; i < length; i++)
            {
                brush.GradientStops.Add(new GradientStop(colors[i].ToColor(), positions[i]));
            }

            return brush;
        }
    }
}

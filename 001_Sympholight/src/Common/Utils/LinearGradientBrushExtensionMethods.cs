/*
 * Converts a WPF linear gradient brush into a ProPhotoGradient, keeping stop order and converting
 * each stop color with ProPhotoHelper.FromColor and each offset to a float; the start and end
 * points are not carried over.
 */
using System.Windows.Media;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Common.Utils
{
    public static class LinearGradientBrushExtensionMethods
    {
        public static ProPhotoGradient ToProPhotoGradient(this LinearGradientBrush brush)
        {
            var colors = new ProPhotoColor[brush.GradientStops.Count];
            var positions = new float[brush.GradientStops.Count];
            for (int i = 0; i < brush.GradientStops.Count; i++)
            {
                colors[i] = ProPhotoHelper.FromColor(brush.GradientStops[i].Color);
                positions[i] = (float) brush.GradientStops[i].Offset;
            }

            return new ProPhotoGradient(colors, positions);
        }
    }
}

using System.Globalization;
using System.Linq;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a colour gradient, stored as "position:colour" stops separated by '|'.
    /// </summary>
    public static class ProPhotoGradientProperty
    {
        public static readonly ValueTypePropertyType<ProPhotoGradient> Type = new ValueTypePropertyType<ProPhotoGradient>("ProPhotoGradient", Format, TryParse);

        private static string Format(ProPhotoGradient gradient)
        {
            ProPhotoColor[] colors;
            float[] positions;
            gradient.CopyTo(out colors, out positions);
            return string.Join("|", colors.Select((color, i) => positions[i].ToString("R", CultureInfo.InvariantCulture) + ":" + color.ToString(CultureInfo.InvariantCulture)));
        }

        private static bool TryParse(string text, out ProPhotoGradient gradient)
        {
            gradient = null;
            var stops = text.Split('|');
            var colors = new ProPhotoColor[stops.Length];
            var positions = new float[stops.Length];
            for (int i = 0; i < stops.Length; i++)
            {
                var parts = stops[i].Split(':');
                if (parts.Length != 2
                    || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out positions[i])
                    || !ProPhotoColor.TryParse(parts[1], CultureInfo.InvariantCulture, out colors[i]))
                {
                    return false;
                }
            }
            gradient = new ProPhotoGradient(colors, positions);
            return true;
        }
    }
}

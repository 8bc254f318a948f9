/*
 * Converts between RgbwColor, whose channels the code treats as 0..1 floats, and WPF Color bytes.
 * ToColor and ToSaturatedBytes add the white channel into R, G and B at 90% strength. If the
 * brightest channel then exceeds 1, they scale all three down by it, which keeps the hue.
 * ToRgbOnly drops white, and ToRgbwColor goes the other way with a white level the caller
 * supplies.
 */
using System.Windows.Media;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Common.Utils
{
    public static class ColorExtensions
    {
        public static Color ToColor(this RgbwColor rgbwColor)
        {
            // Adding W into RGB
            float whiteLevel = rgbwColor.W * 0.9f;
            float redLevel = rgbwColor.R + whiteLevel;
            float greenLevel = rgbwColor.G + whiteLevel;
            float blueLevel = rgbwColor.B + whiteLevel;

            // Example: R=0.8, G=0.2, B=0, W=0.5 gives 1.25, 0.65, 0.45; the max of 1.25 scales
            // them to 1.0, 0.52, 0.36, which become bytes 255, 132, 91. Alpha is never rescaled.
            float maxLevel = System.Math.Max(redLevel, System.Math.Max(greenLevel, blueLevel));

            // Check for saturation. If any channel is above 1, then scale it down
            if (maxLevel > 1.0f)
            {
                redLevel /= maxLevel;
                greenLevel /= maxLevel;
                blueLevel /= maxLevel;
            }

            return Color.FromArgb(
                (byte)(rgbwColor.A * 255),
                (byte)(redLevel * 255),
                (byte)(greenLevel * 255),
                (byte)(blueLevel * 255));
        }

        public static Color ToRgbOnly(this RgbwColor rgbwColor)
        {
            // White is ignored here, so a color that has only W set comes out black with its
            // alpha.
            return Color.FromArgb(
                (byte)(rgbwColor.A * 255),
                (byte)(rgbwColor.R * 255),
                (byte)(rgbwColor.G * 255),
                (byte)(rgbwColor.B * 255));
        }

        public static void ToSaturatedBytes(this RgbwColor rgbwColor, out byte rOut, out byte gOut, out byte bOut, out byte aOut)
        {
            // Adding W into RGB
            float whiteLevel = rgbwColor.W * 0.9f;
            float redLevel = rgbwColor.R + whiteLevel;
            float greenLevel = rgbwColor.G + whiteLevel;
            float blueLevel = rgbwColor.B + whiteLevel;

            // Min constrain all levels
            if (redLevel < 0.0f)
            {
                // Negative levels are floored to 0 here, unlike in ToColor, so they never reach
                // the max or the byte cast below.
                redLevel = 0.0f;
            }
            if (greenLevel < 0.0f)
            {
                greenLevel = 0.0f;
            }
            if (blueLevel < 0.0f)
            {
                blueLevel = 0.0f;
            }

            float maxLevel = System.Math.Max(redLevel, System.Math.Max(greenLevel, blueLevel));

            // Check for saturation. If any channel is above 1, then scale it down
            if (maxLevel > 1.0f)
            {
                redLevel /= maxLevel;
                greenLevel /= maxLevel;
                blueLevel /= maxLevel;
            }

            // The cast truncates, so adding 0.3 lets a product that lands just below an integer
            // through float error still give that integer, while 101.6 stays 101.
            rOut = (byte)(redLevel * 255.0f + 0.3f);
            gOut = (byte)(greenLevel * 255.0f + 0.3f);
            bOut = (byte)(blueLevel * 255.0f + 0.3f);
            aOut = (byte)(rgbwColor.A * 255.0f + 0.3f);
        }        

        public static RgbwColor ToRgbwColor(this Color color, float white)
        {
            // Byte channels are divided by 255 into 0..1; white is stored exactly as given, with
            // no scaling.
            return new RgbwColor
            {
                A = color.A / 255f,
                R = color.R / 255f,
                G = color.G / 255f,
                B = color.B / 255f,
                W = white
            };
        }
    }
}

/*
 * Converts colours and gradients between the ProPhotoColor/ProPhotoGradient types and WPF colours
 * and brushes by scaling between 0–1 floats and 0–255 bytes. It also saves application settings
 * without letting a failure escape. ToLinearGradientBrush builds on ToColor for each stop.
 * FromColor goes the other way and prefers a colour's native values when it has a colour context.
 */
using System;
using System.Windows.Media;
using Torverex.Scripting.Compatibility;
using A;

namespace Sympholight.Common.Utils
{
    public static class ProPhotoHelper
    {
        /// <summary>
        /// Convierte ProPhotoColor a un System.Windows.Media.Color
        /// </summary>
        /// <param name="proPhotoColor">Color ProPhoto</param>
        /// <returns>Color WPF</returns>
        public static Color ToColor(this ProPhotoColor proPhotoColor)
        {
            // Each channel is scaled by 255 and then truncated by the byte cast, so 0.5 becomes
            // 127, not 128.
            var a = (byte) (proPhotoColor.A * 255);
            var r = (byte) (proPhotoColor.R * 255);
            var g = (byte) (proPhotoColor.G * 255);
            var b = (byte) (proPhotoColor.B * 255);

            return Color.FromArgb(a, r, g, b);
        }

        public static LinearGradientBrush ToLinearGradientBrush(this ProPhotoGradient proPhotoGradient)
        {
            // Points at the middle of the top and bottom edges give a vertical gradient running
            // from top to bottom.
            var linearGradientBrush = new LinearGradientBrush
                {
                    StartPoint = new System.Windows.Point(0.5, 0),
                    EndPoint = new System.Windows.Point(0.5, 1),
                };

            ProPhotoColor[] colors;
            float[] offsets;
            proPhotoGradient.CopyTo(out colors, out offsets);

            // Offsets are read at the same index as colors, so the offsets array must be at least
            // as long as the colors array.
            for (var i = 0; i < colors.Length; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(colors[i].ToColor(), offsets[i]));
            }

            return linearGradientBrush;
        }

        /// <summary>
        /// Convierte System.Windows.Media.Color a ProPhotoColor
        /// </summary>
        /// <param name="color">Color WPF</param>
        /// <returns>Color ProPhoto</returns>
        public static ProPhotoColor FromColor(Color color)
        {
            // Without a colour context, only the 8-bit channels are used. For example, R = 128
            // becomes 128 / 255 ≈ 0.502.
            if (color.ColorContext == null)
            {
                return new ProPhotoColor(
                    (float)color.R / 255.0f, (float)color.G / 255.0f,
                    (float)color.B / 255.0f, (float)color.A / 255.0f);
            }

            var nativeColor = color.GetNativeColorValues();
            // Only a native result with at least three values is read as colour channels; anything
            // else falls back to the 8-bit channels.
            if (nativeColor == null || nativeColor.Length < 3)
            {
                return new ProPhotoColor(
                    (float)color.R / 255.0f, (float)color.G / 255.0f,
                    (float)color.B / 255.0f, (float)color.A / 255.0f);
            }

            // The colour channels come from the native values, while alpha comes from ScA, the
            // floating-point alpha.
            return new ProPhotoColor(nativeColor[0], nativeColor[1], nativeColor[2], color.ScA);
        }
    }

    internal static class SettingsExtensions
    {
        private static global::log4net.ILog log;

        /// <summary>
        /// The logger is made on first use and kept in the static field for later calls.
        /// </summary>
        private static global::log4net.ILog Log
        {
            get
            {
                return log ?? (log = global::log4net.LogManager.GetLogger(MF.IQ(4213), MF.IQ(32697)));
            }
        }

        /// <summary>
        /// Guarda los settings
        /// </summary>
        /// <returns>True/False según éxito o no de la operación</returns>
        public static bool TrySave(this global::Sympholight.Properties.Settings settings)
        {
            // Any exception from Save is logged as a warning together with the exception, and the
            // method returns false instead of throwing.
            try
            {
                settings.Save();
                return true;
            }
            catch (global::System.Exception ex)
            {
                Log.Warn(MF.IQ(267711), ex);
                return false;
            }
        }
    }
}

/*
 * Holds a hue/saturation/brightness color read from a .grd descriptor and turns it into a
 * ProPhotoColor. Open collects exactly three keyed values and checks that H, Saturation and
 * Brightness are all present. It passes them to the range-checking constructor. ToColor runs a
 * sector-based HSB-to-RGB conversion and hands the result to ProPhotoHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    internal sealed class HsbColor : DescriptorColor
    {
        private readonly Double _hue;
        private readonly Double _saturation;
        private readonly Double _brightness;

        /// <summary>
        /// Hue must lie in 0..360, and saturation and brightness in 0..100, all inclusive.
        /// Out-of-range file values come out of Open as ArgumentOutOfRangeException, not as
        /// FileFormatException.
        /// </summary>
        internal HsbColor(Double hue, Double saturation, Double brightness)
        {
            if (0.0 > hue || 360.0 < hue)
            {
                throw new ArgumentOutOfRangeException("hue", "Valid range 0..360");
            }
            if (0.0 > saturation || 100.0 < saturation)
            {
                throw new ArgumentOutOfRangeException("saturation", "Valid range 0..100%");
            }
            if (0.0 > brightness || 100.0 < brightness)
            {
                throw new ArgumentOutOfRangeException("brightness", "Valid range 0..100%");
            }

            _hue = hue;
            _saturation = saturation;
            _brightness = brightness;
        }

        public Double Hue
        {
            get { return _hue; }
        }


        public Double Saturation
        {
            get { return _saturation; }
        }


        public Double Brightness
        {
            get { return _brightness; }
        }

        internal static HsbColor Open(BinaryReader reader)
        {
            HsbColor hsb = null;

            var item = GrdFile.ReadInt32(reader);
            var entryAt = reader.BaseStream.Position - 4;

            // Exactly three items are required, in any order. A repeated key fails at
            // Dictionary.Add even when the count is right.
            if (item == 3)
            {
                var attributes = new Dictionary<DescriptorKey, Object>();
                for (var i = 0; i < item; i++)
                {
                    var key = GrdFile.ReadTypeKey(reader);
                    var obj = GrdFile.ReadValue(reader);
                    try
                    {
                        attributes.Add(key, obj);
                    }
                    catch (ArgumentException error)
                    {
                        throw new FileFormatException(string.Format("Attribute already found in HSB (HLS) descriptor at {0}", entryAt), error);
                    }
                }

                if (!attributes.ContainsKey(DescriptorKey.H))
                {
                    throw new FileFormatException(string.Format("No hue descriptor found at {0}", entryAt));
                }

                if (!attributes.ContainsKey(DescriptorKey.Saturation))
                {
                    throw new FileFormatException(string.Format("No saturation descriptor found at {0}", entryAt));
                }

                if (!attributes.ContainsKey(DescriptorKey.Brightness))
                {
                    throw new FileFormatException(string.Format("No brightness descriptor found at {0}", entryAt));
                }
                // Each value must be a boxed Double, meaning a plain double or a unit float, or
                // the cast throws InvalidCastException.
                hsb = new HsbColor((Double)attributes[DescriptorKey.H], (Double)attributes[DescriptorKey.Saturation], (Double)attributes[DescriptorKey.Brightness]);
            }
            else
            {
                throw new FileFormatException(
                 string.Format("Unexpected item count in HSB (HLS) descriptor {0} at {1}", item, entryAt));
            }
            return hsb;
        }




        internal override Torverex.Scripting.Compatibility.ProPhotoColor ToColor()
        {

            // Brightness and saturation become fractions of 1, while hue stays in degrees.
            var h = Brightness / 100;
            var s = Saturation / 100;
            var factor = Hue;

            var b = 0.0;
            var r = 1.0;
            var g = 1.0;

            // Near-zero saturation gives grey, with all three values equal to the brightness
            // fraction. No clamping is needed, since the constructor kept brightness within
            // 0..100.
            if (Math.Abs(Saturation) < 0.001)
            {
                g = h;
                r = h;
                b = h;
            }
            else
            {
                // index is the 60-degree sector and f is the position inside it. For Hue 90,
                // Saturation 50 and Brightness 80 this gives index 1, f 0.5, p 0.4, q 0.6 and t
                // 0.6. Case 0 then sets b 0.6, g 0.8 and r 0.4.
                var index = (int)Math.Floor(factor / 60);
                var f = factor / 60 - index;
                var p = h * (1 - s);
                var q = h * (1 - (s * f));
                var t = h * (1 - (s * (1 - f)));

                // The switch is offset by one, so sector 0 (hue below 60) and sector 6 (hue
                // exactly 360) both fall to the default branch.
                switch (index - 1)
                {
                    default:
                        b = h;
                        g = t;
                        r = p;
                        break;
                    case 0:
                        b = q;
                        g = h;
                        r = p;
                        break;
                    case 1:
                        b = p;
                        g = h;
                        r = t;
                        break;
                    case 2:
                        b = p;
                        g = q;
                        r = h;
                        break;
                    case 3:
                        b = t;
                        g = p;
                        r = h;
                        break;
                    case 4:
                        b = h;
                        g = p;
                        r = q;
                        break;
                }
                // Clamping keeps each value in 0..1, so the byte casts below stay within 0..255.
                b = Math.Max(0.0, Math.Min(1.0, b));
                g = Math.Max(0.0, Math.Min(1.0, g));
                r = Math.Max(0.0, Math.Min(1.0, r));
            }
            // Each value is scaled by 255 and truncated to a byte.
            return Sympholight.Common.Utils.ProPhotoHelper.FromColor(System.Windows.Media.Color.FromRgb((Byte)(b * 255), (Byte)(g * 255), (Byte)(r * 255)));
        }
    }
}

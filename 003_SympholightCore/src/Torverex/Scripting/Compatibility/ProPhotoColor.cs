using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A colour in the ProPhoto RGB space with alpha; every channel runs from 0 to 1.
    /// </summary>
    [Serializable]
    public struct ProPhotoColor : IEquatable<ProPhotoColor>
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public ProPhotoColor(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public ProPhotoColor(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        /// <summary>
        /// Builds a colour from 8-bit channels; 255 gives 1.
        /// </summary>
        public ProPhotoColor(byte r, byte g, byte b, byte a)
            : this(r / 255f, g / 255f, b / 255f, a / 255f)
        {
        }

        public ProPhotoColor(byte r, byte g, byte b)
            : this(r, g, b, (byte)255)
        {
        }

        public ProPhotoColor(ProPhotoColor other)
            : this(other.R, other.G, other.B, other.A)
        {
        }

        /// <summary>
        /// Reads the form written by <see cref="ToHtmlString"/>: "#AARRGGBB", or "#RRGGBB" for an
        /// opaque colour.
        /// </summary>
        public ProPhotoColor(string htmlColor)
            : this(0f, 0f, 0f, 1f)
        {
            var hex = htmlColor.TrimStart('#');
            var argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6)
            {
                argb |= 0xFF000000u;
            }
            else if (hex.Length != 8)
            {
                throw new FormatException("Invalid HTML colour: " + htmlColor);
            }
            A = ((argb >> 24) & 0xFF) / 255f;
            R = ((argb >> 16) & 0xFF) / 255f;
            G = ((argb >> 8) & 0xFF) / 255f;
            B = (argb & 0xFF) / 255f;
        }

        /// <summary>
        /// Mixes two colours channel by channel; a factor of 0 gives <paramref name="from"/>, 1 gives <paramref name="to"/>.
        /// </summary>
        public static ProPhotoColor Interpolate(ProPhotoColor from, ProPhotoColor to, float factor)
        {
            return new ProPhotoColor(
                from.R + (to.R - from.R) * factor,
                from.G + (to.G - from.G) * factor,
                from.B + (to.B - from.B) * factor,
                from.A + (to.A - from.A) * factor);
        }

        /// <summary>
        /// Reads the form written by <see cref="ToString(IFormatProvider)"/>: "R;G;B;A", alpha optional.
        /// </summary>
        public static ProPhotoColor Parse(string value, IFormatProvider provider)
        {
            ProPhotoColor result;
            if (!TryParse(value, provider, out result))
            {
                throw new FormatException("Invalid ProPhotoColor: " + value);
            }
            return result;
        }

        public static ProPhotoColor Parse(string value)
        {
            return Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool TryParse(string value, IFormatProvider provider, out ProPhotoColor result)
        {
            result = default(ProPhotoColor);
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var parts = value.Split(';');
            if (parts.Length != 3 && parts.Length != 4)
            {
                return false;
            }

            var channels = new float[] { 0f, 0f, 0f, 1f };
            for (int i = 0; i < parts.Length; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, provider, out channels[i]))
                {
                    return false;
                }
            }

            result = new ProPhotoColor(channels[0], channels[1], channels[2], channels[3]);
            return true;
        }

        public static bool TryParse(string value, out ProPhotoColor result)
        {
            return TryParse(value, CultureInfo.InvariantCulture, out result);
        }

        public string ToString(IFormatProvider provider)
        {
            return string.Format(provider, "{0};{1};{2};{3}", R.ToString("R", provider), G.ToString("R", provider), B.ToString("R", provider), A.ToString("R", provider));
        }

        /// <summary>
        /// The colour as "#AARRGGBB", each channel rounded to 8 bits.
        /// </summary>
        public string ToHtmlString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(A), ToByte(R), ToByte(G), ToByte(B));
        }

        private static byte ToByte(float channel)
        {
            return (byte)Math.Round(Math.Max(0f, Math.Min(1f, channel)) * 255f);
        }

        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        public bool Equals(ProPhotoColor other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is ProPhotoColor && Equals((ProPhotoColor)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = R.GetHashCode();
                hash = (hash * 397) ^ G.GetHashCode();
                hash = (hash * 397) ^ B.GetHashCode();
                return (hash * 397) ^ A.GetHashCode();
            }
        }

        public static bool operator ==(ProPhotoColor left, ProPhotoColor right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ProPhotoColor left, ProPhotoColor right)
        {
            return !left.Equals(right);
        }
    }
}

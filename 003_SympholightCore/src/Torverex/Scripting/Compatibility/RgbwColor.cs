using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A colour with red, green, blue, white and alpha channels, each from 0 to 1.
    /// </summary>
    [Serializable]
    public struct RgbwColor : IEquatable<RgbwColor>
    {
        public float R;
        public float G;
        public float B;
        public float W;
        public float A;

        public RgbwColor(float r, float g, float b, float w, float a)
        {
            R = r;
            G = g;
            B = b;
            W = w;
            A = a;
        }

        /// <summary>
        /// A colour without white part.
        /// </summary>
        public RgbwColor(float r, float g, float b, float a)
            : this(r, g, b, 0f, a)
        {
        }

        public bool Equals(RgbwColor other)
        {
            return R == other.R && G == other.G && B == other.B && W == other.W && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is RgbwColor && Equals((RgbwColor)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = R.GetHashCode();
                hash = (hash * 397) ^ G.GetHashCode();
                hash = (hash * 397) ^ B.GetHashCode();
                hash = (hash * 397) ^ W.GetHashCode();
                return (hash * 397) ^ A.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}", R, G, B, W, A);
        }

        public static bool operator ==(RgbwColor left, RgbwColor right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(RgbwColor left, RgbwColor right)
        {
            return !left.Equals(right);
        }
    }
}

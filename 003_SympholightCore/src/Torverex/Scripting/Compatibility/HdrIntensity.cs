using System;
using System.Globalization;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// An intensity value: the brightness <see cref="I"/> and the factor (opacity) <see cref="A"/> it is applied with.
    /// </summary>
    [Serializable]
    public struct HdrIntensity : IEquatable<HdrIntensity>, IComparable<HdrIntensity>
    {
        /// <summary>
        /// No light, applied with factor 0.
        /// </summary>
        public static readonly HdrIntensity None = new HdrIntensity(0f, 0f);

        public float I;
        public float A;

        public HdrIntensity(float brightness, float factor = 1f)
        {
            I = brightness;
            A = factor;
        }

        public bool Equals(HdrIntensity other)
        {
            return I == other.I && A == other.A;
        }

        /// <summary>
        /// Orders by brightness, then by factor.
        /// </summary>
        public int CompareTo(HdrIntensity other)
        {
            var result = I.CompareTo(other.I);
            return result != 0 ? result : A.CompareTo(other.A);
        }

        public override bool Equals(object obj)
        {
            return obj is HdrIntensity && Equals((HdrIntensity)obj);
        }

        public override int GetHashCode()
        {
            return unchecked((I.GetHashCode() * 397) ^ A.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1}", I.ToString("R", CultureInfo.InvariantCulture), A.ToString("R", CultureInfo.InvariantCulture));
        }

        public static bool operator ==(HdrIntensity left, HdrIntensity right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(HdrIntensity left, HdrIntensity right)
        {
            return !left.Equals(right);
        }
    }
}

using System;

namespace Torverex.Base.Utils
{
    public static class MathHelper
    {
        /// <summary>
        /// The value limited to the range min..max (min wins when max is below min).
        /// </summary>
        public static T Clamp<T>(T value, T min, T max)
            where T : IComparable<T>
        {
            if (value.CompareTo(max) > 0)
            {
                value = max;
            }

            if (value.CompareTo(min) < 0)
            {
                value = min;
            }

            return value;
        }

        /// <summary>
        /// A channel level of 0..1 as a byte of 0..255; levels outside the range saturate, e.g.
        /// -0.2 gives 0, 0.5 gives 127 and 1.3 gives 255.
        /// </summary>
        public static byte FloatToSaturatedByte(float value)
        {
            if (!(value > 0f))
            {
                return 0;
            }

            if (value >= 1f)
            {
                return 255;
            }

            return (byte)(value * 255f);
        }
    }
}

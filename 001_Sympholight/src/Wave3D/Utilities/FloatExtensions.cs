using System;

namespace Sympholight.Wave3D.Utilities
{
    /// <summary>
    /// Comparisons of the 3D view's float coordinates.
    /// </summary>
    public static class FloatExtensions
    {
        /// <summary>
        /// Whether the two values differ by less than the smallest float step.
        /// </summary>
        public static bool Equal(this float value, float other)
        {
            return Math.Abs(value - other) < float.Epsilon;
        }
    }
}

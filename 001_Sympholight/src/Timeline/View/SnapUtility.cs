using System;
using System.Collections.Generic;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// Snapping of positions on the timeline: the snap point nearest to a position, within the
    /// timeline's snap distance (<see cref="TimeLine.SnapThreshold"/> pixels at its current scale).
    /// </summary>
    internal static class SnapUtility
    {
        /// <summary>
        /// The snap point nearest to <paramref name="position"/> within the snap distance, or -1
        /// when none is near enough (or there are none).
        /// </summary>
        internal static long GetSnapPosition(long position, IList<long> snapPoints)
        {
            if (snapPoints == null)
            {
                return -1L;
            }

            double timeUnitsPerPixel = TimelineLayer.TL != null ? TimelineLayer.TL.TimeUnitsPerPixel : 1.0;
            long snapDistance = (long)Math.Round(TimeLine.SnapThreshold * timeUnitsPerPixel);
            long result = -1L;
            long resultDistance = long.MaxValue;
            foreach (long point in snapPoints)
            {
                long distance = Math.Abs(point - position);
                if (distance <= snapDistance && distance < resultDistance)
                {
                    result = point;
                    resultDistance = distance;
                }
            }

            return result;
        }
    }
}

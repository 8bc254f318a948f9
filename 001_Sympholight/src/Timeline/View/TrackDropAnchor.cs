using System;
using System.Collections.Generic;
using System.Windows;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// Places an item dragged over a track: its start follows the pointer (less the point it was
    /// grabbed at, never before 0) and snaps to the nearest snap position within the track's
    /// mouse precision.
    /// </summary>
    internal sealed class TrackDropAnchor
    {
        private readonly long precision;
        private List<long> snapPositions = new List<long>();

        /// <param name="precision">The snap distance in pixels.</param>
        public TrackDropAnchor(long precision)
        {
            this.precision = precision;
        }

        public TimelineLayer Layer { get; set; }

        public void SetIgnorePositions(List<long> positions)
        {
            this.snapPositions = positions ?? new List<long>();
        }

        /// <summary>
        /// Moves the dragged item to the pointer position; true when it snapped to a position.
        /// </summary>
        public bool Update(DragEventArgs e, long position)
        {
            var container = e.Data.GetData(TimelineDataContainer.ItemFormat) as TimelineDataContainer;
            var item = container?.Item;
            if (item == null)
            {
                return false;
            }

            long start = Math.Max(0L, position - item.MouseOffsetX);
            long distance = (long)(this.precision * item.TimeUnitsPerPixel);
            long best = -1L;
            foreach (long p in this.snapPositions)
            {
                long d = Math.Abs(p - start);
                if (d <= distance && (best < 0L || d < Math.Abs(best - start)))
                {
                    best = p;
                }
            }

            item.Start = best >= 0L ? best : start;
            return best >= 0L;
        }

        public void Clear()
        {
            this.snapPositions = new List<long>();
        }
    }
}

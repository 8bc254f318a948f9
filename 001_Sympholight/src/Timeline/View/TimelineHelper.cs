using System;
using A;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// The timeline view's edge scrolling while the cursor is dragged: near or past the right or
    /// left edge of the visible range the view scrolls by a step, with the bands and steps the
    /// auto-scrolling tracks use (<see cref="AutoScrollTrack"/>).
    /// </summary>
    internal static class TimelineHelper
    {
        private static TimeLine timeline;

        internal static void Register(TimeLine timeLine)
        {
            timeline = timeLine;
        }

        /// <summary>
        /// The scroll step for a pointer at <paramref name="position"/> (time units) over a strip
        /// <paramref name="width"/> pixels wide starting at the timeline's offset: positive
        /// forward, negative backward, 0 inside.
        /// </summary>
        internal static long GetScrollDelta(long position, double width)
        {
            if (timeline == null)
            {
                return 0L;
            }

            long offset = timeline.Offset;
            double unitsPerPixel = timeline.TimeUnitsPerPixel;
            long end = offset + (long)Math.Round(width * unitsPerPixel);
            position = Math.Min(Math.Max(position, offset), end);

            if (end - OF.iqe(46446) * unitsPerPixel < position)
            {
                return OF.IQ(46454) * (long)unitsPerPixel;
            }

            if (offset > 0L && position < offset + OF.iqe(46466) * unitsPerPixel)
            {
                return -(OF.IQ(46474) * (long)unitsPerPixel);
            }

            return 0L;
        }
    }
}

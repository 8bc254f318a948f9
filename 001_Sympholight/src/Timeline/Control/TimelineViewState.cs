using System;
using Torverex.Devices.Arrangement;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// The view of one sequence in the timeline (scroll offset, zoom and the layout chosen), kept
    /// while another sequence is shown so that it comes back as it was left.
    /// </summary>
    public sealed class TimelineViewState
    {
        public TimelineViewState(Guid sequenceId)
        {
            SequenceId = sequenceId;
        }

        public Guid SequenceId { get; }

        /// <summary>
        /// The time offset (in time units) the view starts at.
        /// </summary>
        public long Offset { get; set; }

        /// <summary>
        /// The zoom level, in time units per pixel; 1 until the view is first left.
        /// </summary>
        public double TimeUnitsPerPixel { get; set; } = 1.0;

        public Layout SelectedLayout { get; set; }
    }
}

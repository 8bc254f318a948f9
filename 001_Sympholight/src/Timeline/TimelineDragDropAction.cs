using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Actions that can be called while drop is processing.
    /// </summary>
    public enum TimelineDragDropAction
    {
        /// <summary>
        /// Create data for the dragged item (get dragged item from <see cref="TimelineEventData.Tag"/>).
        /// </summary>
        CreateData,

        /// <summary>
        /// Validate the data (dragged item in <see cref="TimelineEventData.Item"/>.
        /// </summary>
        Validate,

        /// <summary>
        /// Insert the item (<see cref="TimelineEventData.Item"/>)at the given location.
        /// </summary>
        InsertTrack,
        Start,
        Over,
        Preview,
        Drop
    }
}

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// Defaults of the timeline editor, in timeline units (milliseconds).
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Where a new item starts when no other place is given.
        /// </summary>
        internal const long DefaultStartPosition = 0;

        /// <summary>
        /// The length of a dropped effect, scene or image (five seconds).
        /// </summary>
        internal const long DefaultDuration = 5000;

        /// <summary>
        /// Timeline units in one second of media (a video's duration is in seconds).
        /// </summary>
        internal const double TimelineMillisecondLength = 1000.0;

        /// <summary>
        /// A paste position not found yet: the mouse position is not used or the track has no
        /// room there.
        /// </summary>
        internal const long InvalidTrackPosition = -1;

        internal const long NoMousePosition = InvalidTrackPosition;

        /// <summary>
        /// A cloned layout item takes its tracks, animation tracks and nested items along, with
        /// new IDs.
        /// </summary>
        internal const bool WithChildren = true;
    }
}

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// Positions and units the timeline editor works with, in timeline units (milliseconds).
    /// </summary>
    internal static class Constants
    {
        internal const long DefaultStartPosition = 0;

        /// <summary>
        /// A paste position not taken from the mouse, and one where the item does not fit; both
        /// are the same value below every position, so a paste that has neither falls back to
        /// the paused playback position, then to the end of the track's last item.
        /// </summary>
        internal const long NoMousePosition = -1;

        internal const long InvalidTrackPosition = -1;

        /// <summary>
        /// Timeline units per second of a video's duration (as the layout item takes a video's
        /// source length).
        /// </summary>
        internal const double TimelineMillisecondLength = 1000.0;

        /// <summary>
        /// A cloned layout item is registered with its tracks and items, under new IDs.
        /// </summary>
        internal const bool WithChildren = true;
    }
}

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// A scrolling track that holds the items of one timeline layer: inserting or removing time at
    /// a position and following a manipulation of its items are the track's.
    /// </summary>
    internal abstract class TimelineItemTrack : AutoScrollTrack
    {
        protected TimelineItemTrack(double size)
            : base(size)
        {
        }

        /// <summary>
        /// Inserts (positive <paramref name="end"/>) or removes (negative) time at
        /// <paramref name="start"/>.
        /// </summary>
        internal abstract void InsertTimeAt(long start, long end);

        /// <summary>
        /// Follows the current manipulation of the track's items by <paramref name="mousex"/> time units.
        /// </summary>
        internal abstract void UpdateManipulation(long mousex);
    }
}

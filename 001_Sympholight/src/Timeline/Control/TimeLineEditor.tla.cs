namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// The end of a drag into the timeline, and the edge length of a timeline thumbnail.
    /// </summary>
    public partial class TimeLineEditor
    {
        /// <summary>
        /// Thumbnails are square; an item not laid out in a track yet takes the default track
        /// height as their edge length.
        /// </summary>
        internal static int ThumbSize => (int)DefaultTrackHeight;

        /// <summary>
        /// A drag over the timeline ended (dropped or let go): the objects made for its drag data
        /// are released, unless they are kept; those a dropped item took over stay referenced.
        /// </summary>
        internal void EndDragAndDrop(bool keepDragData)
        {
            if (!keepDragData)
            {
                CleanUpTempItems();
            }
        }
    }
}

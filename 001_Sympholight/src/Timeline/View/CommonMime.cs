namespace Sympholight.Timeline.View
{
    /// <summary>
    /// Data formats of what is dragged in the timeline: timeline items, and whole tracks (the
    /// format the track drag of <see cref="global::A.TimelineTrackDropContainer"/> puts its track item under).
    /// </summary>
    internal static class CommonMime
    {
        public static readonly string TimelineDataContainerProperty = TimelineDataContainer.ItemFormat;

        public static readonly string TimelineTrackContainer = global::A.MF.IQ(90635);
    }
}

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// Enumeration defining the possible modes
    /// which can be changed on a track.
    /// </summary>
    public enum TrackModeChange
    {
        /// <summary>
        /// Muted mode changed.
        /// </summary>
        Mute,

        /// <summary>
        /// Solo mode changed.
        /// </summary>
        Solo,
    }
}

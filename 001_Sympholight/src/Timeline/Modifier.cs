namespace Sympholight.Timeline
{
    /// <summary>
    /// <see cref="AnimationArea"/>
    /// </summary>
    public enum Modifier
    {
        /// <summary>
        /// The modifier key held during an interaction; None means no modifier.
        /// </summary>
        None = 0,
        Shift,
        Ctrl,
        Alt
    }
}

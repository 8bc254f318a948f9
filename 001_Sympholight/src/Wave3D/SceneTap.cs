namespace Sympholight.Wave3D
{
    /// <summary>
    /// All possible scene taps.
    /// </summary>
    public enum SceneTap
    {
        /// <summary>
        /// The scene parts the 3D view can show.
        /// </summary>
        Setup,
        Content,
        Output
    }
}

namespace Sympholight
{
    /// <summary>
    /// Modes the authoring tool runs in. Developer mode shows the developer-only parts of the
    /// trees (e.g. the layer lock and visibility switches); it is off unless the start switches it
    /// on, which nothing in this tree does.
    /// </summary>
    internal static class Modes
    {
        public static bool IsDeveloper { get; set; }
    }
}

using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Possible chart curves of the <see cref="AnimationArea"/>.
    /// </summary>
    public enum ChartTypes
    {
        /// <summary>
        /// Step between keys.
        /// </summary>
        Step = 0,

        /// <summary>
        /// Linear chart between keys.
        /// </summary>
        Linear = 1,
    }
}

using Sympholight.Timeline.View;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Content placed on a timeline effect item, with a minimum size in milliseconds.
    /// </summary>
    public interface IItemContent
    {
        /// <summary>
        /// Gets or sets the effect item.
        /// </summary>
        /// <value>
        /// The effect item.
        /// </value>
        TimelineEffectItem EffectItem { get; set; }

        /// <summary>
        /// Gets the minimum size of the item in the default x unit [ms] <seealso cref="Resizer.UnitX"/>
        /// </summary>
        long MinimumSize { get; }
    }
}

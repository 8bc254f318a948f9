/*
 * Carries a dragged timeline effect item, the layer it is over and how a drop should be handled.
 * The public constructor starts in Normal mode with a layer. The protected one, for derived types,
 * starts in Replace mode with no layer, which SetLayer can supply later. Mode stays settable while
 * the drag goes on.
 */
namespace Sympholight.Timeline.View
{
    public class TimelineDataContainer
    {
        /// <summary>
        /// The data format a dragged timeline item is carried under.
        /// </summary>
        public static readonly string ItemFormat = typeof(TimelineDataContainer).FullName;

        public TimelineDataContainer(TimelineEffectItem item, TimelineLayer layer)
        {
            Item = item;
            Layer = layer;

            Mode = DropMode.Normal;
        }

        protected TimelineDataContainer(TimelineEffectItem item)
        {
            Item = item;
            Layer = null;

            Mode = DropMode.Replace;
        }

        public TimelineEffectItem Item
        {
            get;
            private set;
        }

        public TimelineLayer Layer
        {
            get;
            private set;
        }

        public DropMode Mode
        {
            get;
            set;
        }

        public virtual void SetLayer(TimelineLayer layer)
        {
            Layer = layer;
        }

        /// <summary>
        /// Each mode has an explicit fixed number, so code that stores or compares these values
        /// sees the same numbers even if the members are reordered.
        /// </summary>
        public enum DropMode
        {
            Normal    = 0,
            Squeeze   = 1,
            Push      = 2,
            Replace   = 3,
            Blocked   = 4,
            Empty     = 5,
            Magnetize = 6,
            Fit       = 7,
        }
    }
}

/*
 * The content of a timeline item: its view, its start and minimum size as long values, a read-only
 * end, and links to the previous and next items.
 */
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.ViewModel
{
    public interface IItemContent
    {
        Sympholight.Timeline.View.TimelineEffectItem EffectItem
        {
            get;
            set;
        }

        long MinimumSize
        {
            get;
        }

        long Start
        {
            get;
            set;
        }

        long End
        {
            get;
        }

        IItemContent PrevItem
        {
            get;
        }

        IItemContent NextItem
        {
            get;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;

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
   
        /// <summary>
        /// Saves the edited sequence's content without the items of unused triggers: the items
        /// whose target trigger ID is in the list are taken out of the current sequence. Returns
        /// true if any was taken out.
        /// </summary>
        internal bool SaveContent(IList<Guid> unusedTriggerGuids)
        {
            var items = CurrentSequence?.GetProperty(Sequence.PropertyItems) as ObjectRefCollectionDesignTimeProperty;
            if (items == null)
            {
                return false;
            }

            var removed = false;
            foreach (var item in items.Value.Elements.ToList())
            {
                if (Guid.TryParse(item.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget), out var target)
                    && unusedTriggerGuids.Contains(target))
                {
                    items.RemoveCollectionValue(item);
                    removed = true;
                }
            }
            return removed;
        }
    }
}

/*
 * An ItemLayer for sub-layers that stores no height of its own. The height is spread to, and read
 * back from, the layers of its track items, and its track items are SubTimelineTrackItems. Delete
 * removes items one at a time and deletes each track item's layer first, so nested layers go
 * before their items.
 */
using System;

namespace Sympholight.Timeline.View
{
    public class TimelineSubLayer : ItemLayer
    {
        public TimelineSubLayer(TimelineBaseItem parentItem, TimelineLayer parentLayer, int index) : base(null, A.OF.iqe(46586), parentItem, parentLayer, index)
        {
        }

        public override double TrackHeight
        {
            get
            {
                return this.GetSubTrackHeight();
            }
            set
            {
                this.SetSubTrackHeight(value);
            }
        }

        public override void Delete()
        {
            // Each pass must shrink Items through RemoveItem or the loop never ends.
            while (base.Items.Count != 0)
            {
                if (base.Items[A.OF.IQ(46570)] is TimelineTrackItem)
                {
                    TimelineTrackItem timelineTrackItem = base.Items[A.OF.IQ(46574)] as TimelineTrackItem;
                    // The nested layer is deleted first so its own items are cleared recursively.
                    timelineTrackItem.Layer.Delete();
                    base.RemoveItem(timelineTrackItem);
                }
                else
                {
                    base.RemoveItem(base.Items[A.OF.IQ(46570)]);
                }
            }
        }

        internal override TimelineTrackItem CreateTrackItem()
        {
            TimelineTrackItem timelineTrackItem = new SubTimelineTrackItem(this);
            // OnApplyTemplate uses Number to find the layer with this index in each parent item.
            timelineTrackItem.Number = this.Index;
            this.BindTrackItem(timelineTrackItem);
            this.SetTrackItem(timelineTrackItem);
            return timelineTrackItem;
        }

        private void SetSubTrackHeight(double height)
        {
            foreach (TimelineBaseItem timelineBaseItem in base.Items)
            {
                TimelineTrackItem timelineTrackItem = timelineBaseItem as TimelineTrackItem;
                if (timelineTrackItem != null)
                {
                    double trackHeight = height;
                    // Each child layer may be a TimelineSubLayer itself, so the height spreads
                    // through every nesting level.
                    timelineTrackItem.Layer.TrackHeight = trackHeight;
                }
            }
        }

        /// <summary>
        /// Reports the height of the last track item. Heights 20 then 30 give 30; with no track
        /// items a fixed default is returned.
        /// </summary>
        private double GetSubTrackHeight()
        {
            double result = A.OF.iqe(46578);
            foreach (TimelineBaseItem timelineBaseItem in base.Items)
            {
                TimelineTrackItem timelineTrackItem = timelineBaseItem as TimelineTrackItem;
                if (timelineTrackItem != null)
                {
                    result = timelineTrackItem.GetTrackHeight();
                }
            }
            return result;
        }
    }
}

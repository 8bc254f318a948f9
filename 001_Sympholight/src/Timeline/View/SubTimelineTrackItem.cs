/*
 * A track item that takes a SubTimelineTrack from its template and fills it from its parent item's
 * track. For each layered item in that parent track it finds, or for track items creates, the
 * layer numbered like this item. It makes a track item from that layer and adds it to both this
 * item's layer and the nested track. GetRequiredLayers recurses through the nested track's items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sympholight.Timeline.View;
using A;

namespace Sympholight.Timeline.View
{
    [TemplatePart(Type = typeof(SubTimelineTrack), Name = "PART_TimeTrack")]
    internal sealed class SubTimelineTrackItem : Sympholight.Timeline.View.TimelineTrackItem
    {
        private SubTimelineTrack _track;

        static SubTimelineTrackItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SubTimelineTrackItem), new FrameworkPropertyMetadata(typeof(SubTimelineTrackItem)));
        }

        public SubTimelineTrackItem(ItemLayer layer) : base(layer)
        {
        }

        public SubTimelineTrack Track
        {
            get
            {
                return this._track;
            }
            private set
            {
                this._track = value;
            }
        }

        public override void OnApplyTemplate()
        {
            // A template without this part leaves Track null and skips filling; GetRequiredLayers
            // then takes its early branch.
            this.Track = (SubTimelineTrack)base.GetTemplateChild(MF.IQ(94953));
            if (this.Track == null)
            {
                return;
            }
            // Binds the nested track's ShowLength to a property of this item so the lengths stay
            // in step.
            Binding binding = new Binding(MF.IQ(89674))
            {
                Source = this,
                Mode = (BindingMode)OF.IQ(46626)
            };
            this.Track.SetBinding(TimelineBaseTrack.ShowLengthProperty, binding);
            base.OnLengthChanged();
            // The parent is either another SubTimelineTrackItem or a plain TimelineTrackItem. Any
            // other parent type makes the explicit cast throw InvalidCastException.
            TimelineBaseTrack timelineBaseTrack = (base.Layer.ParentItem is SubTimelineTrackItem) ? ((SubTimelineTrackItem)base.Layer.ParentItem).Track : ((TimelineTrackItem)base.Layer.ParentItem).Track;
            foreach (TimelineBaseItem timelineBaseItem in timelineBaseTrack.Items)
            {
                ITimelineLayeredItem timelineLayeredItem = timelineBaseItem as ITimelineLayeredItem;
                if (timelineLayeredItem != null)
                {
                    ITimelineLayeredItem timelineLayeredItem2 = timelineLayeredItem;
                    // Number is set from the sub-layer's Index in
                    // TimelineSubLayer.CreateTrackItem, so it picks the matching layer of each
                    // parent item.
                    ItemLayer itemLayer = timelineLayeredItem2.GetLayer(base.Number);
                    if (itemLayer == null)
                    {
                        // Only track items get a missing layer created; other layered items
                        // without one are skipped.
                        if (!(timelineBaseItem is TimelineTrackItem))
                        {
                            continue;
                        }
                        itemLayer = timelineLayeredItem2.AddNewLayer(null, base.Number);
                    }
                    TimelineTrackItem timelineTrackItem = itemLayer.CreateTrackItem();
                    // Adding the item to the layer before the track lets AddTrackItem's rebuild
                    // event see it already owned.
                    base.Layer.AddItem(timelineTrackItem);
                    this.Track.AddTrackItem(timelineTrackItem);
                }
            }
        }

        /// <summary>
        /// Returns the largest of the starting value and each child's need at level minus a fixed
        /// amount. Children reporting 1 and 3 give 3, unless the starting value is larger.
        /// </summary>
        public override int GetRequiredLayers(int level)
        {
            if (this.Track == null || level < OF.IQ(46630))
            {
                return OF.IQ(46634);
            }
            int num = OF.IQ(46638);
            foreach (TimelineBaseItem timelineBaseItem in this.Track.Items)
            {
                ITimelineLayeredItem timelineLayeredItem = timelineBaseItem as ITimelineLayeredItem;
                if (timelineLayeredItem != null)
                {
                    int requiredLayers = timelineLayeredItem.GetRequiredLayers(level - OF.IQ(46642));
                    if (requiredLayers > num)
                    {
                        num = requiredLayers;
                    }
                }
            }
            return num;
        }

        private static string TimeTrackPart;
    }
}

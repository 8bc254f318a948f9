/*
 * A layer nested inside a timeline item takes its length and start from that parent item. It
 * creates or receives the TimelineTrackItem that shows it, binding the track item's Start and
 * Length one-way to the parent item. Later calls reach that visual through the trackItem field.
 * GetStart sums the starts up the chain of parent layers, and GetEdgeTimes uses the result to turn
 * absolute edge times into times relative to this item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sympholight.Timeline
{
    public class ItemLayer : TimelineLayer
    {
        public ItemLayer(ILayerContent content, double height, TimelineBaseItem parentItem, TimelineLayer parentLayer, int index)
            : base(content, height)
        {
            this.ParentItem = parentItem;
            this.ParentLayer = parentLayer;
            this.Index = index;
        }
        public TimelineBaseItem ParentItem { get; }
        public TimelineLayer ParentLayer { get; }

        /// <summary>
        /// このレイヤーの長さを取得します。
        /// </summary>
        public override long Length => this.ParentItem.Length;

        internal int Index
        {
            get
            {
                return index;
            }
            set
            {
                // The change notification is raised only when the value actually changes.
                if (value != index)
                {
                    index = value;
                    this.OnPropertyChanged("Index");
                }
            }
        }
        private int index;

        /// <summary>
        /// The track item is cleared, detached from its track, then removed from its parent.
        /// Nulling it makes a repeated call skip this part.
        /// </summary>
        public override void PopLayers()
        {
            base.PopLayers();
            if (this.trackItem != null)
            {
                this.trackItem.ClearLayers();
                this.trackItem.Track?.DetachLayer(this);
                TimelineBaseTrack.RemoveFromParent(this.trackItem);
                this.trackItem = null;
            }
        }
        /// <summary>
        /// The layer is removed from its parent only when the parent is a TimelineEffectItem.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            (this.ParentItem as TimelineEffectItem)?.Remove(this);
        }
        /// <summary>
        /// This does nothing until a track item exists.
        /// </summary>
        public void BringToFront(int zIndex)
        {
            if (this.trackItem != null)
            {
                Panel.SetZIndex(this.trackItem, zIndex);
            }
        }
        internal virtual TimelineTrackItem CreateTimelineTrackItem()
        {
            // Number is copied from Index only here, so later Index changes do not update it.
            var result = new TimelineTrackItem(this) { Number = this.Index };
            this.BindTrackItem(result);
            this.trackItem = result;
            return result;
        }
        internal void BindTrackItem(TimelineTrackItem item)
        {
            var sb = new Binding("Start");
            sb.Source = this.ParentItem;
            sb.Mode = BindingMode.OneWay;
            item.SetBinding(TimelineBaseItem.StartProperty, sb);

            var sb2 = new Binding("Length");
            sb2.Source = this.ParentItem;
            sb2.Mode = BindingMode.OneWay;
            item.SetBinding(TimeScaledSection.LengthProperty, sb2);
        }
        /// <summary>
        /// Unlike CreateTimelineTrackItem, this only stores the item and does not bind it.
        /// </summary>
        internal void SetTrackItem(TimelineTrackItem item)
        {
            this.trackItem = item;
        }
        internal TimelineTrackItem trackItem;
        /// <summary>
        /// Only times strictly inside the item are kept, shifted to be item-relative. With start
        /// 100 and length 50, the times 90, 100, 120 and 150 yield just 20.
        /// </summary>
        internal override List<long> GetEdgeTimes()
        {
            var baseResult = base.GetEdgeTimes();
            var start = GetStart();
            var end = start + this.Length;
            var result = new List<long>();
            foreach (var item in baseResult)
            {
                if (start < item && item < end)
                    result.Add(item - start);
            }
            return result;
        }

        internal void UpdateTimelineTrackItem(long start, long end)
        {
            // This is skipped when either the track item or its track is missing.
            this.trackItem?.Track?.UpdateLayerItems(start, end);
        }

        /// <summary>
        /// This is recursive. A parent layer starting at 1000 with an item Start of 200 gives 1200.
        /// </summary>
        internal override long GetStart()
        {
            if (ParentLayer != null)
                return ParentLayer.GetStart() + this.ParentItem.Start;
            return this.ParentItem.Start;
        }
    }
}

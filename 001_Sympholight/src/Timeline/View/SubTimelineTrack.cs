/*
 * A nested track for sub-layer items. It registers a routed mouse-down event and raises it on a
 * press unless an effect-item change or an animation chart selection flagged that press. It passes
 * scroll steps and height changes down to its child track items. Adding an item copies this
 * track's time scale into it and raises RebuildSubTreeEvent.
 */
using System;
using System.Windows;
using Sympholight.Timeline.View;
using System.Windows.Input;
using System.Windows.Controls;
using A;
using BK = Sympholight.Timeline.View.Animation.TimelineChart;

namespace Sympholight.Timeline.View
{
    internal sealed class SubTimelineTrack : AutoScrollTrack
    {
        public static readonly RoutedEvent SubtrackMouseDownEvent;

        /// <summary>
        /// Written by OnItemEvent and OnAnimationSelection, read in OnMouseDown and overwritten
        /// after every press.
        /// </summary>
        private bool _isMouseDownHandled;

        static SubTimelineTrack()
        {
            SubtrackMouseDownEvent = EventManager.RegisterRoutedEvent(MF.IQ(94918), (RoutingStrategy)OF.IQ(46614), typeof(RoutedEventHandler), typeof(SubTimelineTrack));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SubTimelineTrack), new FrameworkPropertyMetadata(typeof(SubTimelineTrack)));
        }

        public SubTimelineTrack() : base(OF.iqe(46618))
        {
            // Both handlers only mark the next press as handled; they catch routed events raised
            // by descendants.
            base.AddHandler(TimelineTrack.EffectItemChangedEvent, new EffectItemChangedEventHandler(this.OnItemEvent));
            base.AddHandler(BK.SelectionEvent, new RoutedEventHandler(this.OnAnimationSelection));
        }

        /// <summary>
        /// The steps run in order: add the item, copy the zoom so it draws at this track's scale,
        /// redraw, then raise the rebuild event with this track as source.
        /// </summary>
        public bool AddTrackItem(TimelineTrackItem item)
        {
            base.AddItem(item);
            item.TimeUnitsPerPixel = base.TimeUnitsPerPixel;
            this.InvalidateVisual();
            base.RaiseEvent(new RoutedEventArgs(TimelineTrack.RebuildSubTreeEvent, this));
            return OF.IQ(46594) != 0;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (!this._isMouseDownHandled)
            {
                base.RaiseEvent(new RoutedEventArgs(SubtrackMouseDownEvent, this));
            }
            // Overwritten after every press, whether or not the event was raised.
            this._isMouseDownHandled = (OF.IQ(46598) != 0);
        }

        /// <summary>
        /// The height goes to each track item's Layer. Non-track items and items without a layer
        /// are skipped.
        /// </summary>
        internal void SetTrackHeight(double height)
        {
            foreach (TimelineBaseItem timelineBaseItem in base.Items)
            {
                TimelineTrackItem timelineTrackItem = timelineBaseItem as TimelineTrackItem;
                double trackHeight;
                if (timelineTrackItem != null && timelineTrackItem.Layer != null)
                {
                    trackHeight = height;
                    timelineTrackItem.Layer.TrackHeight = trackHeight;
                }
            }
        }

        /// <summary>
        /// The step is passed to each child's nested Track, which may pass it further down, so
        /// every level moves together. Children without a Track are skipped.
        /// </summary>
        internal override void OnScrolled(long delta)
        {
            base.OnScrolled(delta);
            foreach (TimelineBaseItem timelineBaseItem in base.Items)
            {
                TimelineTrackItem timelineTrackItem = timelineBaseItem as TimelineTrackItem;
                if (timelineTrackItem != null)
                {
                    timelineTrackItem.Track?.OnScrolled(delta);
                }
            }
        }

        private void OnItemEvent(object sender, EffectItemChangedEventArgs e)
        {
            // Only one kind of effect-item action flags the press.
            if ((int)e.Action == OF.IQ(46602))
            {
                this._isMouseDownHandled = (OF.IQ(46606) != 0);
            }
        }

        private void OnAnimationSelection(object sender, RoutedEventArgs e)
        {
            // Only selections whose original source is a TimelineChart count.
            if (e.OriginalSource is BK)
            {
                this._isMouseDownHandled = (OF.IQ(46610) != 0);
            }
        }
    }
}

/*
 * Provides the rows of a timeline's track tree: an abstract base ties a row to a TimelineLayer and
 * passes visible length, stop positions and captions down through nested rows, and the sealed row
 * adds sub-track rows, height resizing, drag start and a right-click remove action. A main row
 * builds its sub-track child rows from how many layers its track's items need, and rebuilds them
 * only after a track change marks it dirty or when forced. Track height is a dependency property
 * whose change callback calls an instance override, which writes valid heights back to the layer
 * and resets heights that are too small. Expanding, collapsing and finishing a resize raise the
 * header's SettingsChanged routed event. A left press on the head followed by enough vertical
 * movement calls the DragTrack handlers.
 */
using Torverex.Devices.Arrangement;
using EffectItemChangedAction = Sympholight.Timeline.EffectItemChangedAction;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IC = Sympholight.Timeline.View.TimelineTrackHeader;
using SK = Sympholight.Timeline.View.SubTimelineTrack;

namespace A
{
    /// <summary>
    /// Derives from TimelineTrackHeader; the layer passed in becomes both Layer and DataContext, so
    /// bindings in the row's template resolve against the layer.
    /// </summary>
    internal abstract class TimeTreeViewItemBase : IC
    {
        /// <summary>
        /// Registered with the static callback below, so every change of TrackHeight, including
        /// sets made inside that callback, is routed back to HandleTrackHeightChanged.
        /// </summary>
        public static readonly DependencyProperty TrackHeightProperty =
            DependencyProperty.Register(MF.IQ(94556),
                typeof(double), typeof(TimeTreeViewItemBase), new FrameworkPropertyMetadata(OF.iqe(47710), HandleTrackHeightChanged));

        private TimelineLayer layer;
        private TimelineBaseTrack track;

        /// <summary>
        /// A null layer is accepted, as sub-track rows pass one; the null-conditional reads then
        /// leave the icon and group name null.
        /// </summary>
        protected TimeTreeViewItemBase(TimelineLayer layer)
        {
            Layer = layer;
            this.DataContext = layer;
            this.GroupTypeIcon = layer?.GroupTypeIcon;
            this.GroupTypeName = layer?.GroupTypeName;
        }

        public double TrackHeight
        {
            get
            {
                return (double)this.GetValue(TrackHeightProperty);
            }
            set
            {
                this.SetValue(TrackHeightProperty, value);
            }
        }

        public TimelineLayer Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        public TimelineBaseTrack Track
        {
            get { return track; }
            protected set { track = value; }
        }

        /// <summary>
        /// Recurses through Items, so every item in Items must be a TimeTreeViewItemBase or the foreach cast throws.
        /// </summary>
        public void SetVisibleLength(double value)
        {
            // Rows without a track still forward the length to all their children.
            if (this.Track != null)
            {
                this.Track.VisibleLength = value;
            }

            foreach (TimeTreeViewItemBase child in this.Items)
            {
                child.SetVisibleLength(value);
            }
        }

        public virtual void SetCaption(string caption, int level)
        {
            if (this.Layer != null)
            {
                this.Layer.Caption = caption;
                // Header is the layer's caption header, a fixed separator text and the new
                // caption; InvalidateVisual makes the row redraw with it.
                this.Header = this.Layer.CaptionHeader + MF.IQ(95726) + caption;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// The base only mirrors the height; TimeTreeViewItem overrides this to check the height
        /// and store it on the layer.
        /// </summary>
        protected virtual void HandleTrackHeightChanged(double height)
        {
            this.TrackHeight = height;
        }

        /// <summary>
        /// When isMuted is true and the layer is soloed, solo is cleared before the mute change is
        /// raised, so the item is not left both soloed and muted.
        /// </summary>
        protected override void HandleIsMuteChanged(bool isMuted)
        {
            if (this.Layer != null)
            {
                if (isMuted && this.Layer.IsSolo)
                {
                    this.IsSolo = false;
                }

                this.RaiseEvent(new TimeTreeViewItemModeEventArgs(IC.IsModeChangedEvent, TrackModeChange.Mute, this.Layer, isMuted));
            }
        }

        /// <summary>
        /// Every child in Items is cast to TimeTreeViewItem here, so only TimeTreeViewItem items may be added below a TimeTreeViewItemBase.
        /// </summary>
        internal void SetStopPositions(System.Collections.Generic.IList<StopPosition> list)
        {
            // Rows without a track skip their own update but still pass the list to every child.
            this.Track?.UpdateStopPositions(list);

            foreach (TimeTreeViewItem child in this.Items)
            {
                child.SetStopPositions(list);
            }
        }

        /// <summary>
        /// Static bridge from the dependency property callback to the instance override; senders
        /// that are not TimeTreeViewItem are ignored.
        /// </summary>
        private static void HandleTrackHeightChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TimeTreeViewItem)?.HandleTrackHeightChanged((double)e.NewValue);
        }
    }

    [TemplatePart(Type = typeof(TimelineTrack), Name = "PART_Track")]
    [TemplatePart(Type = typeof(Thumb), Name = "PART_ResizeHandle")]
    [TemplatePart(Type = typeof(SK), Name = "PART_SubTrack")]
    internal sealed partial class TimeTreeViewItem : TimeTreeViewItemBase
    {
        /// <summary>
        /// HighlightTop and HighlightBottom are set by TimelineTrackDropContainer to show whether a
        /// dragged track would land above or below this row.
        /// </summary>
        public static readonly DependencyProperty HighlightBottomProperty = DependencyProperty.Register(MF.IQ(95883), typeof(bool), typeof(TimeTreeViewItem));

        public static readonly DependencyProperty HighlightTopProperty = DependencyProperty.Register(MF.IQ(95858), typeof(bool), typeof(TimeTreeViewItem));

        public static readonly DependencyProperty IsSubTrackProperty = DependencyProperty.Register(MF.IQ(95837), typeof(bool), typeof(TimeTreeViewItem), new FrameworkPropertyMetadata(OF.IQ(47678) != 0));

        /// <summary>
        /// TimelineTrackDropContainer sets this to true on the dragged row for as long as the drag
        /// runs.
        /// </summary>
        public static readonly DependencyProperty ShowDisabledProperty = DependencyProperty.Register(MF.IQ(95914), typeof(bool), typeof(TimeTreeViewItem));
        private static string TimeTrackPart;
        private static string TimeSubTrackPart;
        private static string ResizeHandlePart;
        private static double MinTrackHeight;
        /// <summary>
        /// Nesting level given by SetCaption for main rows; for sub-track rows built in UpdateItems
        /// it is their position among the siblings.
        /// </summary>
        private int level;
        /// <summary>
        /// True when the sub-track rows must be rebuilt; starts true so the first UpdateItems
        /// builds them, and OnChangedTrack sets it again.
        /// </summary>
        private bool itemsDirty;
        private Thumb resizeHandle;
        private SK subTrack;
        private TimelineTrack timeTrack;
        /// <summary>
        /// isHeadSelected is set by a left press on the head while a DragTrack handler exists and
        /// cleared on mouse up; dragStartY is the press position relative to timeTrack.
        /// </summary>
        private bool isHeadSelected;
        private double dragStartY;
        private Action<TimeTreeViewItem> dragTrack;
        /// <summary>
        /// Last pointer Y relative to WholeHead during a resize, so each move adds only the
        /// distance since the previous move.
        /// </summary>
        private double resizeLastY;
        private bool isResizing;

        static TimeTreeViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeTreeViewItem), new FrameworkPropertyMetadata(typeof(TimeTreeViewItem)));
        }

        /// <summary>
        /// Main rows take height, solo and mute from their layer and accept drops; sub-track rows
        /// pass a null layer and get their height from the argument.
        /// </summary>
        public TimeTreeViewItem(TimelineLayer layer, bool subTrack = false, double subTrackHeight = 50.0)
        : base(layer)
        {
            this.itemsDirty = true;
            this.IsSubTrack = subTrack;

            if (layer != null)
            {
                // This set goes through the change callback, so a valid layer height is written
                // straight back to the layer and one below the minimum is replaced by the reset
                // value.
                this.TrackHeight = layer.TrackHeight;
                this.IsSolo = layer.IsSolo;
                this.IsMuted = layer.IsMuted;
            }

            if (this.IsSubTrack)
            {
                // Applied after the layer values, so for a sub-track the argument wins over any
                // layer height.
                this.TrackHeight = subTrackHeight;
            }
            else
            {
                this.AllowDrop = true;
            }
        }

        public bool HighlightBottom
        {
            get { return (bool)this.GetValue(HighlightBottomProperty); }
            set
            {
                this.SetValue(HighlightBottomProperty, value);
            }
        }

        public bool HighlightTop
        {
            get { return (bool)this.GetValue(HighlightTopProperty); }
            set
            {
                this.SetValue(HighlightTopProperty, value);
            }
        }

        public bool IsSubTrack
        {
            get { return (bool)this.GetValue(IsSubTrackProperty); }
            set
            {
                this.SetValue(IsSubTrackProperty, value);
            }
        }

        public bool ShowDisabled
        {
            get { return (bool)this.GetValue(ShowDisabledProperty); }
            set
            {
                this.SetValue(ShowDisabledProperty, value);
            }
        }

        internal bool IsHeadSelected
        {
            get { return this.isHeadSelected; }
        }

        /// <summary>
        /// Custom accessors swap the delegate with Interlocked.CompareExchange and retry when
        /// another thread changed it between the read and the swap, so concurrent adds and removes
        /// are not lost.
        /// </summary>
        public event Action<TimeTreeViewItem> DragTrack
        {
            add
            {
                var oldValue = this.dragTrack;
                Action<TimeTreeViewItem> comparand;
                do
                {
                    comparand = oldValue;
                    Action<TimeTreeViewItem> newValue = comparand + value;
                    oldValue = System.Threading.Interlocked.CompareExchange(ref this.dragTrack, newValue, comparand);
                }
                while (oldValue != comparand);
            }

            remove
            {
                var oldValue = this.dragTrack;
                Action<TimeTreeViewItem> comparand;
                do
                {
                    comparand = oldValue;
                    Action<TimeTreeViewItem> newValue = comparand - value;
                    oldValue = System.Threading.Interlocked.CompareExchange(ref this.dragTrack, newValue, comparand);
                }
                while (oldValue != comparand);
            }
        }

        public override void SetCaption(string caption, int level)
        {
            this.level = level;
            // Sub-track rows keep the level but never take a caption or change their header;
            // unlike the base, this does not apply when Layer is null either.
            if (this.IsSubTrack == false)
            {
                string message = caption;

                if (this.Layer != null)
                {
                    this.Layer.Caption = caption;
                    this.Header = this.Layer.CaptionHeader + MF.IQ(95726) + message;
                    this.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Rebuilds this row's sub-track rows when dirty or forced; otherwise it forces a rebuild
        /// in every child, each cast to TimeTreeViewItem. A row without a Track does nothing.
        /// </summary>
        public void UpdateItems(bool force = false)
        {
            if (this.Track != null)
            {
                if (this.itemsDirty || force)
                {
                    // Cleared before the rebuild, so a later unforced call with no track change
                    // goes to the children instead.
                    this.itemsDirty = false;
                    this.UpdateItems();
                }
                else
                {
                    foreach (TimeTreeViewItem item in this.Items)
                    {
                        item.UpdateItems(true);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all child rows with sub-track rows, as many as the largest layer count any
        /// layered item on the track asks for at this row's level, and at least one. For example,
        /// items needing 1 and 3 layers give three rows with levels 0, 1 and 2, each with this
        /// row's TrackHeight. Track must be non-null here.
        /// </summary>
        public void UpdateItems()
        {
            this.Items.Clear();
            int level = this.GetLevel();
            int layerCount = 1;
            double trackHeight = this.TrackHeight;

            foreach (TimelineBaseItem item in this.Track.Items)
            {
                // Items that are not ITimelineLayeredItem add no demand, so they fall under the
                // default of one layer.
                ITimelineLayeredItem layeredItem = item as ITimelineLayeredItem;
                if (layeredItem != null)
                {
                    int itemLayerCount = layeredItem.GetRequiredLayers(level);
                    if (itemLayerCount > layerCount)
                    {
                        layerCount = itemLayerCount;
                    }
                }
            }

            for (int i = 0; i < layerCount; i += 1)
            {
                // The level initializer runs before Add, so each new row's level equals its index
                // among the children.
                var item = new TimeTreeViewItem(null, true, trackHeight)
                {
                    level = this.Items.Count
                };

                this.Items.Add(item);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Marks every double-click handled so routed handlers further up do not act on it.
            e.Handled = true;
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);

            // The layer flag is changed and SettingsChanged raised only when the flag differs, so
            // collapsing or expanding to the current state stays silent.
            if (this.Layer != null && this.Layer.IsExpanded)
            {
                this.Layer.IsExpanded = false;
                this.RaiseEvent(new RoutedEventArgs(IC.SettingsChangedEvent));
            }
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);

            if (this.Layer != null && this.Layer.IsExpanded == false)
            {
                this.Layer.IsExpanded = true;
                this.RaiseEvent(new RoutedEventArgs(IC.SettingsChangedEvent));
            }
        }

        /// <summary>
        /// Runs for every TrackHeight change. A height at or above the minimum constant is stored
        /// on the layer; a smaller one is replaced by the reset constant, and that set comes back
        /// into this method with the new value.
        /// </summary>
        protected override void HandleTrackHeightChanged(double height)
        {
            if (height >= OF.iqe(47586))
            {
                if (this.Layer != null)
                {
                    this.Layer.TrackHeight = height;
                }
            }
            else
            {
                this.TrackHeight = OF.iqe(47594);
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // After the base arrange, the track gets the head's height and the width left beside
            // the head; an 800 wide row with a 200 wide head gives a VisibleLength of 600.
            Size finalSize = base.ArrangeOverride(arrangeBounds);

            if (this.Track != null)
            {
                double height = this.Head.ActualHeight;
                this.Track.Height = height;
                double width = arrangeBounds.Width - this.Head.ActualWidth;
                this.Track.VisibleLength = width;
                this.Track.InvalidateVisual();
            }

            return finalSize;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Ends any pending head drag; a new press is needed before OnMouseMove calls DragTrack
            // again.
            this.isHeadSelected = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The handlers are read once, so a concurrent remove cannot null the delegate between
            // the check and the call.
            Action<TimeTreeViewItem> dragAction = this.dragTrack;
            if (this.isHeadSelected && dragAction != null)
            {
                Point position = e.GetPosition(this.timeTrack);
                double difference = this.dragStartY - position.Y;

                // Fires only once the vertical distance from the press passes the system drag
                // threshold: with a threshold of 4 and a start Y of 10, Y 15 gives 5 and fires, Y
                // 13 gives 3 and waits. Every further move fires again while the head stays
                // selected.
                if (SystemParameters.MinimumVerticalDragDistance < Math.Abs(difference))
                {
                    dragAction(this);
                }
            }
        }

        private void HeadMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The drag start is recorded only if something listens to DragTrack.
            if (this.dragTrack != null && e.ChangedButton == MouseButton.Left)
            {
                this.isHeadSelected = true;
                this.dragStartY = e.GetPosition(this.timeTrack).Y;
            }

            if (e.ChangedButton == MouseButton.Right)
            {
                // Shift selects Move and Ctrl selects Stretch; Ctrl is checked last, so with both
                // held Stretch wins.
                Modifier modifier = Modifier.None;

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    modifier = Modifier.Move;
                }

                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    modifier = Modifier.Stretch;
                }

                // A right press raises a Remove effect-item change with no item content and this
                // row's layer, and is marked handled so it goes no further.
                this.RaiseEvent(new EffectItemChangedEventArgs(TimelineTrack.EffectItemChangedEvent, EffectItemChangedAction.Remove, (IItemContent)null, this.Layer, modifier));

                e.Handled = true;
            }
        }

        private void OnChangedTrack(object sender, RoutedEventArgs e)
        {
            // A track change only marks the sub-track rows stale; the next UpdateItems rebuilds
            // them.
            this.itemsDirty = true;
            e.Handled = true;
        }

        private void OnItemSelection(object sender, RoutedEventArgs e)
        {
            // Rewrites the source so handlers above see this row, not the inner element, as where
            // the selection event came from.
            e.Source = this;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // Refuses drags that carry no TimeTreeViewItem under the same data format key that
            // TimelineTrackDropContainer uses.
            if ((TimeTreeViewItem)e.Data.GetData(MF.IQ(90635)) == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            if ((TimeTreeViewItem)e.Data.GetData(MF.IQ(90635)) == null)
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        private void OnResizeHandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Resizing starts only on a left press, when no resize is running and mouse
                // capture succeeds; capture keeps move and up events coming to the handle when the
                // pointer leaves it.
                if (this.isResizing == false && Mouse.Capture(this.resizeHandle))
                {
                    this.resizeLastY = e.GetPosition(this.WholeHead).Y;
                    this.isResizing = true;
                }
            }
        }

        private void OnResizeHandleMouseMove(object sender, MouseEventArgs e)
        {
            if (this.isResizing)
            {
                double currentY = e.GetPosition(this.WholeHead).Y;
                double yDifference = currentY - this.resizeLastY;
                this.resizeLastY = currentY;
                // Adds the movement since the last event; the height callback replaces heights
                // under the minimum.
                this.TrackHeight += yDifference;
            }
        }

        private void OnResizeHandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isResizing)
            {
                // SettingsChanged is raised once when the resize ends, not on every move.
                this.resizeHandle.ReleaseMouseCapture();
                this.isResizing = false;

                this.RaiseEvent(new RoutedEventArgs(IC.SettingsChangedEvent));
            }
        }
    }
}

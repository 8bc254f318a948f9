/*
 * Models one timeline layer: an observable list of timeline items plus display state (captions,
 * height, mute, solo, expansion) that raises PropertyChanged for bindings. Adding an item to Items
 * sets its ParentLayer and threads connected items into a Prev/Next chain by Start. Removing one
 * bridges its neighbours. Queries over the items find neighbours, the item at a position, free
 * gaps and snap positions. Magnetic positions come from the shared static TL, with a flag that
 * guards against re-entry. The same file defines the play-head control, which draws a line and a
 * head on a template canvas and reports drags, double-clicks and capture through events.
 */
namespace Sympholight.Timeline.View
{
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Annotations;
using ViewModel;
using EffectState = TimelineEffectItem.TimelineItemState;

public class TimelineLayer : INotifyPropertyChanged
{
        /// <summary>
        /// Shared by every layer. CollectTimelinePositions asks it for magnetic positions and
        /// returns an empty list while it is null.
        /// </summary>
        internal static global::Sympholight.Timeline.View.TimeLine TL;
        /// <summary>
        /// True only while CollectTimelinePositions is calling into TL. While it is set, both
        /// GetSnapPositions and CollectTimelinePositions return empty lists, so a nested call back
        /// into this layer does not recurse.
        /// </summary>
        private bool isCollectingPositions;
        private double trackHeight;
    internal TimelineTrack layerData;

    internal TimelineTrack ParentTrack
    {
        get { return layerData; }
        set { layerData = value; }
    }

    private System.Collections.ObjectModel.ObservableCollection<TimelineBaseItem> items;
    private bool isSolo;
    private bool isMuted;
    private bool isExpanded = true;
    private bool allowDropBetween = true;
    private ILayerContent layerContent;
    private string captionHeader = "";
    private string caption = "";
    private string groupTypeName = string.Empty;

    private object groupTypeIcon;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// When a context is given, the link runs both ways: this layer stores it and the context's
    /// Layer points back here. The collection handler is attached to the collection created here,
    /// so a collection assigned to Items later gets no parent or chain upkeep from it.
    /// </summary>
    public TimelineLayer(ILayerContent context, double height)
    {
        this.trackHeight = height;
        Items = new System.Collections.ObjectModel.ObservableCollection<TimelineBaseItem>();
        if (context != null)
        {
            this.Context = context;
            context.Layer = this;
        }

        this.Items.CollectionChanged += this.OnItemsCollectionChanged;
    }

    public System.Collections.ObjectModel.ObservableCollection<TimelineBaseItem> Items
    {
        get => items;
        set
        {
            if (value == items)return;
            items = value;
            this.OnPropertyChanged("Items");
        }
    }

    /// <summary>
    /// A plain layer reports zero length. GetFreeRange uses Length as the gap end when no connected
    /// item follows the position.
    /// </summary>
    public virtual long Length => 0;

    /// <summary>
    /// The setter is private. Changes go through SetSolo or SetMuted, which subclasses may
    /// override.
    /// </summary>
    public bool IsSolo
    {
        get => isSolo;
        private set
        {
            if (value == this.isSolo) return;
            this.isSolo = value;
            OnPropertyChanged("IsSolo");
        }
    }

    public bool IsMuted
    {
        get => isMuted;
        private set
        {
            if (value == this.isMuted) return;
            this.isMuted = value;
            OnPropertyChanged("IsMuted");
        }
    }

    public bool IsExpanded
    {
        get => isExpanded;
        set
        {
            if (value == this.isExpanded) return;
            this.isExpanded = value;
            this.OnPropertyChanged("IsExpanded");
        }
    }

    public virtual bool AllowDropBetween
    {
        get => allowDropBetween;
        set
        {
            if (value == allowDropBetween) return;
            allowDropBetween = value;
            OnPropertyChanged("AllowDropBetween");
        }
    }

    public bool IsEmpty => Items.Count == 0;

    public virtual double TrackHeight
    {
        get => trackHeight;
        set
        {
            // Skips the update only when the new height exactly equals the old one.
            if (Math.Abs(value - trackHeight) <= 0) return;
            trackHeight = value;
            OnPropertyChanged("TrackHeight");
        }
    }

    /// <summary>
    /// このレイヤーが属するViewModel側の情報を得る。
    /// </summary>
    public ILayerContent Context
    {
        get => layerContent;
        set
        {
            if (value == layerContent)return;
            layerContent = value;
            OnPropertyChanged("Context");
        }
    }

        public string CaptionHeader
    {
        get => captionHeader;
        set
        {
            if (value == captionHeader)return;
            captionHeader = value;
            this.OnPropertyChanged("CaptionHeader");
        }
    }

    public string Caption
    {
        get => caption;
        set
        {
            if (value == caption) return;
            this.caption = value;
            OnPropertyChanged("Caption");
        }
    }

    /// <summary>
    /// Unlike the other properties, GroupTypeName and GroupTypeIcon raise no PropertyChanged.
    /// </summary>
    public string GroupTypeName
    {
        get => this.groupTypeName;
        set { this.groupTypeName = value; }
    }

        public object GroupTypeIcon
    {
        get => groupTypeIcon;
        set { this.groupTypeIcon = value; }
    }

    
    public virtual void SetMuted(bool value)
    {
        IsMuted = value;
    }

    public virtual void SetSolo(bool value)
    {
        IsSolo = value;
    }


    /// <summary>
    /// Returns false at the first item that intersects the range as CheckIntersect defines it. An
    /// empty layer accepts any range.
    /// </summary>
    public bool CanAddItem(long start, long end)
    {
        foreach (var item in Items)
        {
            if (item.CheckIntersect(start, end)) return false;
        }

        return true;
    }
    
    public virtual void AddItem(TimelineBaseItem item)
    {
        Items.Add(item);
    }
    
    public virtual void RemoveItem(TimelineBaseItem item)
    {
        // Remove fires the collection handler first, which unlinks a connected item from its
        // neighbours. ParentLayer is cleared only afterwards.
        Items.Remove(item);
        item.ParentLayer = null;
    }

    /// <summary>
    /// Clears the sub-layers of layered items but keeps the items themselves in the layer, unlike
    /// ClearLayer.
    /// </summary>
    public virtual void PopLayers()
    {
        foreach (var item in Items)
        {
            (item as ITimelineLayeredItem)?.ClearLayers();
        }
    }

    /// <summary>
    /// 全てのキーフレームを削除するなど、リセットを行いたい場合は<see cref="PopLayers"/>ではなくこちらを使用します。
    /// </summary>
    public void ClearLayer()
    {
        foreach (var item in Items)
        {
            (item as TimelineEffectItem)?.RemoveLayers();
        }

        // Clear raises a Reset notification, which the collection handler does not act on, so no
        // Prev/Next relinking happens here.
        Items.Clear();
    }

    /// <summary>
    /// アイテムの終端の一番右を取得する。
    /// </summary>
    /// <returns></returns>
    public long GetEnd()
    {
        // Starts at zero, so an empty layer returns 0. Example: item ends of 300, 1200 and 800
        // give 1200.
        long right = 0;
        foreach (var item in this.Items)
        {
            if (item.End >= right)
            {
                right = item.End;
            }
        }

        return right;
    }

    /// <summary>
    /// レイヤーの名前を返す。
    /// </summary>
    /// <returns>通常<see cref="Caption"/>を返す。</returns>
    public string GetName()
    {
        return Caption;
    }

    public virtual void Delete()
    {
        // Always takes the first remaining effect item, because RemoveItem shrinks the list. Only
        // effect items are removed in this loop.
        while (Items.OfType<TimelineEffectItem>().Any())
        {
            if (Items.OfType<TimelineEffectItem>().First() is TimelineEffectItem item)
            {
                var item2 = item;
                item2.Delete();
                RemoveItem(item2);
            }
        }
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName]string propertyName=null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// In expanded view every item adds its own stop positions. When collapsed, only items that are
    /// not effect items in the Normal state add their start and end, each shifted by offset.
    /// Example: with offset 100, such an item spanning 200–500 adds 300 and 600.
    /// </summary>
    internal virtual List<long> GetSnapPositions(long offset)
    {
        List<long> poss = new List<long>();
        if (!this.isCollectingPositions)
        {
            if (this.IsExpanded)
            {
                foreach (var item in this.Items)
                {
                    poss.AddRange(item.GetStopPositionsForVerticalLine(offset));
                }
            }
            else
            {
                foreach (var item in this.Items)
                {
                    if (item is TimelineEffectItem && ((TimelineEffectItem)item).ItemState == EffectState.Normal)
                        continue;
                    poss.Add(item.Start + offset);
                    poss.Add(item.End + offset);
                }
            }
        }

        return poss;
    }

    internal virtual List<long> CollectTimelinePositions()
    {
        List<long> poss = new List<long>();
        if (!this.isCollectingPositions)
        {
            // The flag is raised around the call into TL, so a nested call to this layer's
            // position methods returns an empty list instead of recursing.
            this.isCollectingPositions = true;
            if (TL != null)
            {
                poss = TL.GetMagneticPositions(true);
            }
            this.isCollectingPositions = false;
        }

        return poss;
    }

    internal virtual long GetPositionOffset()
    {
        return 0;
    }

    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
        case NotifyCollectionChangedAction.Add:
            {
                // Only the first new item is handled. This relies on items arriving one per
                // notification, as ObservableCollection.Add reports them.
                var item = (TimelineBaseItem)e.NewItems[0];
                item.ParentLayer = this;
                ConnectItem(item as TimelineConnectedItem);
                break;
            }

        case NotifyCollectionChangedAction.Remove:
            {
                    var item = e.OldItems[0] as TimelineConnectedItem;
                if (item != null)
                {
                    // プレビュー追加/削除の際は、エフェクトは一時的にLayerから外されることがある
                    // その場合前後の接続が失われてしまうので、常に削除した時点で前後を接続する。
                    
                    if (item.PrevItem != null)
                    {
                        // The predecessor now points past the removed item. When there is no
                        // predecessor, the successor becomes the head of the chain.
                        item.PrevItem.NextItem = item.NextItem;
                    }
                    else if (item.NextItem != null)
                    {
                        item.NextItem.PrevItem = null;
                    }
                    // The removed item is fully detached, so a later re-add starts from empty
                    // links.
                    item.NextItem = null;
                    item.PrevItem = null;
                }

                break;
            }
        }
    }

        /// <summary>
        /// Compares Start values to give ascending order for List.Sort. OrderByStartDesc negates
        /// the result.
        /// </summary>
        protected static int OrderByStartAsc(TimelineBaseItem a, TimelineBaseItem b)
    {
        double posa = a.Start;
        double posb = b.Start;

        if (posa > posb) return 1;
        if (posa < posb) return -1;
        return 0;
    }

    protected static int OrderByStartDesc(TimelineBaseItem a, TimelineBaseItem b)
    {
        return -OrderByStartAsc(a, b);
    }

    private List<TimelineConnectedItem> GetConnectedItemsAfter(long position)
    {
        var connected = new List<TimelineConnectedItem>();
        foreach (var item in this.Items)
        {
            // Strictly after position. GetConnectedItemsUpTo is the complement: at or before
            // position.
            if (item is TimelineConnectedItem item2 && item2.Start > position)
            {
                connected.Add(item2);
            }
        }

        return connected;
    }

    private List<TimelineConnectedItem> GetConnectedItemsUpTo(long position)
    {
        var connected = new List<TimelineConnectedItem>();
        foreach (var item in this.Items)
        {
            if (item is TimelineConnectedItem item2 && item2.Start <= position)
            {
                connected.Add(item2);
            }
        }

        return connected;
    }

    internal List<TimelineEffectItem> GetItemsInRange(long start, long end)
    {
        return GetEffectItemsInRange(start, end);
    }

    internal List<TimelineEffectItem> GetEffectItemsInRange(long start, long end)
    {
        var ret = new List<TimelineEffectItem>();
        foreach (var item in this.Items)
        {
            if (!item.CheckIntersect(start, end)) continue;
            if (item is TimelineEffectItem item2)
            {
                ret.Add(item2);
            }
        }

        return ret;
    }

    /// <summary>
    /// The item is already in Items here, but FindItemBefore searches only up to Start - 1, so it
    /// never finds itself. With a predecessor, the item is placed after it and takes over that
    /// predecessor's old NextItem. Without one, the item becomes the head and links to the first
    /// connected item after it. Example: with items at 0 and 1000, adding one at 500 finds the item
    /// at 0 and places the new one between it and the item at 1000.
    /// </summary>
    private void ConnectItem(TimelineConnectedItem item)
    {
        if (item != null)
        {
            var itemBefore = FindItemBefore(item.Start);
            if (itemBefore != null)
            {
                item.NextItem = itemBefore.NextItem;
                itemBefore.NextItem = item;
            }
            else
            {
                item.PrevItem = null;

                var itemAfter = FindItemAfter(item);
                item.NextItem = itemAfter;
                if (itemAfter != null)
                {
                    itemAfter.PrevItem = item;
                }
            }
        }
    }

    /// <summary>
    /// Looks only up to position - 1, so an item starting exactly at position is excluded, and the
    /// latest Start wins. Example: with starts 0, 400 and 900, position 900 gives the item at 400.
    /// </summary>
    public TimelineConnectedItem FindItemBefore(long position)
    {
        var connected = GetConnectedItemsUpTo(position - 1);
        if (connected.Count == 0)
        {
            return null;
        }

        connected.Sort(OrderByStartDesc);
        return connected[0];
    }

    /// <summary>
    /// Returns the connected item with the smallest Start strictly after position, or null.
    /// </summary>
    public TimelineConnectedItem FindItemAfter(long position)
    {
        var connected = GetConnectedItemsAfter(position);
            if (connected.Count == 0)
            {
                return null;
            }

            connected.Sort(OrderByStartAsc);
        return connected[0];
    }

    /// <summary>
    /// Searches from item.Start - 1, so the item itself and any item with the same start are
    /// included. Then it steps past the item if it sorts first. Example: with starts 200 (item) and
    /// 700, the item at 700 is returned.
    /// </summary>
    public TimelineConnectedItem FindItemAfter(TimelineConnectedItem item)
    {
        var connected = GetConnectedItemsAfter(item.Start - 1);
        if (connected.Count == 0)
        {
            return null;
        }

        connected.Sort(OrderByStartAsc);
        if (connected[0] == item)
        {
            if (connected.Count > 1)
            {
                return connected[1];
            }
            else
            {
                return null;
            }
        }

        return connected[0];
    }


    /// <summary>
    /// The exact IsAt pass runs first, so a merely near effect item is returned only when no effect
    /// item reports IsAt for the position.
    /// </summary>
    public TimelineEffectItem FindItemAt(long position)
    {
        foreach (var item in Items)
        {
            if (item is TimelineEffectItem effect)
            {
                if (effect.IsAt(position))
                {
                    return effect;
                }
            }
        }

        foreach (var item in Items)
        {
            if (item is TimelineEffectItem effect)
            {
                if (effect.IsNear(position))
                {
                    return effect;
                }
            }
        }

        return null;
    }

    /// <summary>
    ///     すきまがあるか調べる
    /// </summary>
    /// <param name="position">検索位置</param>
    /// <param name="start">すきまが見つかった場合の開始位置</param>
    /// <param name="range">すきまが見つかった場合のすきまの幅</param>
    public void GetFreeRange(long position, out long start, out long range)
    {
        long first = 0;

        TimelineEffectItem targetItem = null;

        foreach (var item in Items)
        {
            if (item is TimelineEffectItem effect)
            {
                if (effect.IsAt(position))
                {
                    targetItem = effect;
                    break;
                }
            }
        }

        // If the position falls inside an effect item and lies closer to its start, the search
        // point moves just before the item, so the gap to its left is measured instead of the one
        // to its right. Example: for an item spanning 1000–2000, position 1200 becomes 999.
        if (targetItem != null)
        {
            double posa = position - targetItem.Start;
            double posb = targetItem.End - position;
            if (posa < posb)
            {
                position = targetItem.Start - 1;
            }
        }

        var cs = GetConnectedItemsAfter(position);
        cs.Sort(OrderByStartAsc);

        // The gap ends at the start of the next connected item, or at Length when none follows.
        long last = cs.Count > 0 ? cs[0].Start : Length;

        var be = GetConnectedItemsUpTo(position);
        be.Sort(OrderByStartDesc);

        // The gap begins at the end of the latest connected item starting at or before position,
        // and otherwise at 0.
        if (be.Count > 0)
        {
            first = be[0].End;
        }

        long range2 = last - first;
        // The range is at least 500 wide. Example: first 1000 and last 1300 give 500; first 1000
        // and last 3000 give 2000.
        if (range2 < 500)
        {
            range2 = 500;
        }

        start = first;
        range = range2;
    }

    /// <summary>
    ///     このトラックにsubLayerが含まれているかを調べる
    /// </summary>
    /// <param name="subLayer">調べるレイヤー</param>
    /// <returns>含まれているか。</returns>
    public bool Contains(TimelineLayer subLayer)
    {
        // A layer counts as containing itself. The recursion runs through the layers of track
        // items, so nesting at any depth is found.
        if (subLayer == this)
        {
            return true;
        }

        foreach (var item in Items)
        {
            if (item is TimelineTrackItem trackItem && trackItem.Layer.Contains(subLayer))
            {
                return true;
            }
        }

        return false;
    }
}
}

namespace Sympholight.Timeline.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Representation of the play head
    /// </summary>
    
    [TemplatePart(Name = PaintMePart, Type = typeof(Canvas))]
    [TemplatePart(Name = HeadPart, Type = typeof(Path))]
    [TemplatePart(Name = LinePart, Type = typeof(Line))]
    sealed class TimelineCursor : Control
    {
        /// <summary>
        /// Sets the length of the line below the head. Changes reach UpdateLineLength through
        /// HandleCursorHeightChanged.
        /// </summary>
        internal static readonly DependencyProperty CursorHeightProperty;
        private const string PaintMePart = "PART_PaintMe";
        private const string HeadPart = "PART_Head";
        private const string LinePart = "PART_Line";
        private Path headPath;
        private Line cursorLine;
        private Canvas paintCanvas;
        private double headHeight;

        static TimelineCursor()
        {
            // Points default style lookup at this type, so the themed template that supplies the
            // PART_ elements is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineCursor), new FrameworkPropertyMetadata(typeof(TimelineCursor)));

            CursorHeightProperty = DependencyProperty.Register("CursorHeight", typeof(double), typeof(TimelineCursor), new FrameworkPropertyMetadata(0.0, HandleCursorHeightChanged));
        }


        public TimelineCursor()
        {

        }

        internal double CursorHeight
        {
            get => (double)GetValue(CursorHeightProperty);
            set => SetValue(CursorHeightProperty, value);
        }

        internal double HeadHeight
        {
            get => headHeight;
            set => headHeight = value;
        }

        internal event Action CursorDeleted;

        /// <summary>
        /// Starts with an empty handler, so OnMouseMove can invoke it without a null check.
        /// </summary>
        internal event Action CursorPositionChanged = () => { };

        internal event Action StartCursorManipulation;

        internal event Action EndCursorManipulation;

        public void ClearCanvas()
        {
            paintCanvas?.Children.Clear();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are fetched only once the template is applied. Before that, paintCanvas and
            // cursorLine are null, and UpdatePosition and UpdateLineLength skip their work.
            paintCanvas = (Canvas)GetTemplateChild(PaintMePart);
            headPath = (Path)GetTemplateChild(HeadPart);
            cursorLine = (Line)GetTemplateChild(LinePart);
        }

        /// <summary>
        /// A double-click asks listeners to remove the cursor. Marking the event handled stops it
        /// from bubbling to parent elements.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            CursorDeleted?.Invoke();
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Capturing keeps move and up events coming to the cursor while the pointer is dragged
            // outside its bounds.
            CaptureMouse();

            StartCursorManipulation?.Invoke();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Only left-button drags are reported. The event carries no position, so listeners
            // work out the new one themselves.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                CursorPositionChanged();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            ReleaseMouseCapture();

            EndCursorManipulation?.Invoke();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Overrides the pointer for the whole application until OnMouseLeave resets it.
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Redraws from scratch: the canvas is emptied, then the line and head are added back at
        /// the new x. Flooring and then adding 0.5 centres a one-pixel stroke on a pixel, so it
        /// renders sharp; for example, 120.7 becomes 120.5. The line starts at HeadHeight and is as
        /// long as height.
        /// </summary>
        internal void UpdatePosition(double left, double height)
        {
            if (paintCanvas != null)
            {
                paintCanvas.Children.Clear();

                left = Math.Floor(left);
                left += 0.5;

                cursorLine.Y1 = HeadHeight;
                cursorLine.Y2 = HeadHeight + height - 0;
                cursorLine.StrokeStartLineCap = PenLineCap.Flat;

                Canvas.SetLeft(cursorLine, left);
                Canvas.SetLeft(headPath, left);

                Canvas.SetTop(headPath, HeadHeight);

                paintCanvas.Children.Add(cursorLine);
                paintCanvas.Children.Add(headPath);
            }
        }

        private static void HandleCursorHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineCursor)d).UpdateLineLength();
        }

        private void UpdateLineLength()
        {
            if (cursorLine != null)
            {
                // Updates only the line's end to follow CursorHeight. The x position and Y1 stay
                // as UpdatePosition last set them.
                cursorLine.Y2 = HeadHeight + CursorHeight - 0;
            }
        }
    }
}

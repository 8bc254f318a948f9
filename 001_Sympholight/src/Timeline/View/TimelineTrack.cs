/*
 * A WPF templated control that shows one layer's effect items and turns mouse and drag-and-drop
 * input into edits of that layer. Mouse down and the resize-start events from child items set a
 * mode in `_mMode`. `OnMouseMove` and `UpdateManipulation` then send each step to
 * `TimelineItemMover`, and `OnMouseUp` ends the mode. Before each gesture, `Reset` rebuilds the
 * snap list that is passed to every mover call. Dragging an item off its track starts a system
 * drag; other tracks receive it through their drag handlers and `OnDrop`, using a drop anchor and
 * a clipboard canvas that holds the hovering item. `AddLayer` has to run before the template is
 * applied, because `OnApplyTemplate` reads the flag that `AddLayer` sets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Sympholight.Common.Utils;
using Sympholight.Timeline.ViewModel;
using ItemState = Sympholight.Timeline.View.TimelineEffectItem.TimelineItemState;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// The template parts are looked up by name in `OnApplyTemplate`. A missing part comes back
    /// null, and the feature that depends on it is skipped.
    /// </summary>
    [TemplatePart(Name = "PART_DropAbove", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_DropBelow", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_Clipboard", Type = typeof(Canvas))]
    internal sealed class TimelineTrack : TimelineItemTrack
    {
        /// <summary>
        /// Set when a drag that carries an item container enters the upper strip. `OnDrop` then
        /// reports a switch instead of inserting the item. `OnDrop` and `OnDragLeave` clear it.
        /// </summary>
        public static readonly DependencyProperty DoDropAboveProperty = DependencyProperty.Register("DoDropAbove", typeof(bool), typeof(TimelineTrack), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The lower-strip counterpart of `DoDropAbove`. If both flags are set, `OnDrop` reports a
        /// move down, because it checks this flag last.
        /// </summary>
        public static readonly DependencyProperty DoDropBelowProperty = DependencyProperty.Register("DoDropBelow", typeof(bool), typeof(TimelineTrack), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// These strings must match the part names declared in the control template, or
        /// `GetTemplateChild` returns null.
        /// </summary>
        private static string DropAbovePart = "PART_DropAbove";
        private static string DropBelowPart = "PART_DropBelow";

        /// <summary>
        /// Names the canvas that holds a dragged item while it hovers over this track.
        /// </summary>
        private static string ClipboardPart = "PART_Clipboard";

        /// <summary>
        /// Raised when a drop brings a layered item onto this track, and when a drag starts taking
        /// an item away from it.
        /// </summary>
        public static readonly RoutedEvent ChangedTrackEvent = EventManager.RegisterRoutedEvent("ChangedTrack", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrack));
        /// <summary>
        /// Initialised with an empty delegate, so `RemoveTrack` can invoke it without checking for
        /// subscribers.
        /// </summary>
        public event Action DeletedTrack = delegate { };

        /// <summary>
        /// Raised after a layered item is dropped onto this track, or is put back after a cancelled
        /// drag, so its sub-tree can be rebuilt.
        /// </summary>
        public static readonly RoutedEvent RebuildSubTreeEvent = EventManager.RegisterRoutedEvent("RebuildSubTree", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrack));

        /// <summary>
        /// Carries an action, the item context, the layer and a key modifier. Every add, remove,
        /// move, edit start and release on this track goes out through this event.
        /// </summary>
        public static readonly RoutedEvent EffectItemChangedEvent = EventManager.RegisterRoutedEvent("EffectItemChanged", RoutingStrategy.Bubble, typeof(EffectItemChangedEventHandler), typeof(TimelineLayer));

        public static readonly RoutedEvent TrackListEvent = EventManager.RegisterRoutedEvent("TrackList", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineTrack));

        /// <summary>
        /// Raised with Start when an item begins a system drag, and with Over on every drag enter
        /// near the centre line and on every drag over this track.
        /// </summary>
        public static readonly RoutedEvent DragDropItemEvent = EventManager.RegisterRoutedEvent("DragDropItem", RoutingStrategy.Bubble, typeof(TimelineDragDropEventHandler), typeof(TimelineTrack));

        /// <summary>
        /// Created with `MousePrecision` in the constructor. `AddLayer` attaches its layer. It is
        /// updated while a drag hovers, and cleared on leave and on drop.
        /// </summary>
        private readonly TrackDropAnchor _mDropAnchor;
        /// <summary>
        /// Copied from the layer's `AllowDropBetween` in `AddLayer`. It decides whether the above
        /// and below drop strips react or are hidden.
        /// </summary>
        private bool _mIsFlashTrack;

        public event EffectItemChangedEventHandler EffectItemChanged
        {
            add { AddHandler(EffectItemChangedEvent, value); }
            remove { RemoveHandler(EffectItemChangedEvent, value); }
        }
    
        internal event TimelineDragDropEventHandler TimelineDragDrop
        {
            add { AddHandler(DragDropItemEvent, value); }
            remove { RemoveHandler(DragDropItemEvent, value); }
        }

        /// <summary>
        /// Makes the control use the theme style keyed by its own type.
        /// </summary>
        static TimelineTrack()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineTrack), new FrameworkPropertyMetadata(typeof(TimelineTrack)));
        }

        /// <summary>
        /// The preview drag handlers are registered without handledEventsToo, so they skip drag
        /// events that were already handled.
        /// </summary>
        public TimelineTrack()
            : base(10.0)
        {
            _mDropAnchor = new TrackDropAnchor(MousePrecision);
            AddHandler(PreviewDragEnterEvent, new DragEventHandler(OnDragEnter), false);
            AddHandler(PreviewDragOverEvent, new DragEventHandler(OnDragOver), false);
            AddHandler(PreviewDragLeaveEvent, new DragEventHandler(OnDragLeave), false);
        }

        public bool DoDropAbove
        {
            get { return (bool)GetValue(DoDropAboveProperty);}
            set { SetValue(DoDropAboveProperty, value);}
        }


        public bool DoDropBelow
        {
            get { return (bool)GetValue(DoDropBelowProperty); }
            set { SetValue(DoDropBelowProperty, value);}
        }

        /// <summary>
        /// Null until the template is applied; every method that uses it checks for null first.
        /// </summary>
        private Canvas _mClipboard;
        /// <summary>
        /// While no gesture runs, `OnMouseMove` keeps this pointed at the item under the mouse, or
        /// null. The resize-start handlers and double-click act on this item, not on the event
        /// source.
        /// </summary>
        private TimelineEffectItem _mStartItem;
        /// <summary>
        /// The mouse time, in time units, at the start of a resize. `OnMouseMove` subtracts it to
        /// get the drag distance (`jumper`).
        /// </summary>
        private long _mStartMousePosition;
        /// <summary>
        /// Pixel position at the start of a drag. `IsNearStartHeight` compares the current Y
        /// against it to tell when the pointer has left the track vertically.
        /// </summary>
        private Point _mStartMousePositionPx;
        /// <summary>
        /// The partner item in `ResizeConnected` mode. Whichever of it and `_mStartItem` starts
        /// earlier is passed first to `ResizePair`.
        /// </summary>
        private TimelineEffectItem _mTemp;
        private TimelineLayer _mTimelineLayer;
        /// <summary>
        /// Gesture state: None when idle, then a drag or resize mode until mouse up, or until the
        /// system drag returns.
        /// </summary>
        private MouseMode _mMode;
        /// <summary>
        /// Set to zero on every mouse down. While it is positive, timer ticks and drag moves are
        /// swallowed, and each one takes 16 off it.
        /// </summary>
        private long _scrollDelay;

        /// <summary>
        /// Count taken off a pending scroll delay per timer tick or mouse move.
        /// </summary>
        private const long TimeUnits16 = 16;
        /// <summary>
        /// Snap positions handed to every mover call and to the drop anchor. It stays null until
        /// the first `Reset`, and `AllowLastBehindMove` does nothing until then.
        /// </summary>
        private List<long> _mIgnorePositions;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Resize-start events bubble up from the child items and are handled here.
            _mClipboard = (Canvas)GetTemplateChild(ClipboardPart);
            AddHandler(TimelineEffectItem.StartManipulationResizeLeftEvent, new RoutedEventHandler(OnStartItemResizeLeft));
            AddHandler(TimelineEffectItem.StartManipulationResizeRightEvent, new RoutedEventHandler(OnStartItemResizeRight));

            var dropAbove = (Rectangle)GetTemplateChild(DropAbovePart);
            var dropBelow = (Rectangle)GetTemplateChild(DropBelowPart);

            // Both strips must exist. On a track whose layer allows drops between tracks, they
            // listen for drag enter; otherwise they are hidden but keep their layout space.
            if (dropAbove != null && dropBelow != null)
            {
                if (_mIsFlashTrack)
                {
                    dropAbove.DragEnter += HandleDropAboveDragEnter;
                    dropBelow.DragEnter += HandleDropBelowDragEnter;
                }
                else
                {
                    dropAbove.Visibility = Visibility.Hidden;
                    dropBelow.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Links track and layer both ways, and sets `DataContext` so template bindings read the
        /// layer. Because `OnApplyTemplate` reads `_mIsFlashTrack`, call this before the template
        /// is applied, or the drop strips stay hidden.
        /// </summary>
        public void AddLayer(TimelineLayer layer)
        {
            _mTimelineLayer = layer;
            layer.ParentTrack = this;
            DataContext = layer;
            _mDropAnchor.Layer = layer;
            _mIsFlashTrack = layer.AllowDropBetween;
            InvalidateVisual();
        }

        /// <summary>
        /// Only clears the layer's back reference. `_mTimelineLayer`, `DataContext` and the
        /// anchor's layer keep pointing at the old layer.
        /// </summary>
        public void RemoveLayer(TimelineLayer layer)
        {
            layer.ParentTrack = null;
        }

        /// <summary>
        /// The Remove event is raised synchronously, before the item's layers and anchors are
        /// detached, so handlers still see the item as it was on the track.
        /// </summary>
        public override void RemoveItem(TimelineBaseItem item)
        {
            var effectItem = item as TimelineEffectItem;
            if (effectItem != null)
            {
                RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Remove, effectItem.Context, _mTimelineLayer, Modifier.None));
                effectItem.RemoveLayers();
                effectItem.LoseAnchors();
            }
            base.RemoveItem(item);
        }

        public void RemoveTrack()
        {
            DeletedTrack();
        }

        /// <summary>
        /// Moves the last item in `Items` so that it ends exactly on `mSeparator`, if it currently
        /// ends past it. For example, with separator 1000 and an item at 800 of length 300 (end
        /// 1100), `MoveItem` gets target 700. This switches `MoveMode` to Adjustment; `OnMouseUp`
        /// sets it back to Overwrite only after resize gestures.
        /// </summary>
        public void AllowLastBehindMove(long mSeparator)
        {
            if (_mIgnorePositions == null)
                return;
            var lastItem = Items.Count - 1;
            if (lastItem < 0)
                return;
            var lastEffectItem = Items[lastItem] as TimelineEffectItem;
            if (lastEffectItem?.End > mSeparator)
            {
                lastEffectItem.MouseOffsetX = 0;
                lastEffectItem.DockOffset = 0;
                TimelineItemMover.MoveMode = ItemMoveMode.Adjustment;
                TimelineItemMover.MoveItem(lastEffectItem, mSeparator - lastEffectItem.Length, _mIgnorePositions);
            }
        }

        /// <summary>
        /// Shifts the clipboard canvas left by the scroll offset in pixels, so items placed on it
        /// by time line up with the visible part of the track. For example, Offset 5000 at 10 units
        /// per pixel gives Left -500.
        /// </summary>
        protected override void UpdateOffset()
        {
            base.UpdateOffset();
            var timeUnitsPerPixel = TimeUnitsPerPixel;
            if (_mClipboard != null)
            {
                var left = -Offset/timeUnitsPerPixel;
                Canvas.SetLeft(_mClipboard, left);
            }
        }

        /// <summary>
        /// While a scroll delay is pending, each tick only counts it down and the base scroll step
        /// is skipped.
        /// </summary>
        protected override void ScrollTimerTick(object sender, EventArgs e)
        {
            if (_scrollDelay > 0)
            {
                _scrollDelay -= TimeUnits16;
                return;
            }
            base.ScrollTimerTick(sender, e);
        }

        /// <summary>
        /// Starts resizing the left edge of the hovered item. Holding Alt picks the cut variant.
        /// The separator is set to the item's start, and Adjustment mode is used when the item is
        /// joined to its predecessor. If mouse capture fails, no mode is set, but the event is
        /// still marked handled.
        /// </summary>
        protected void OnStartItemResizeLeft(object sender, RoutedEventArgs e)
        {
            if (_mStartItem == null)
                return;

            Reset();
            // Converts mouse pixels to timeline time: offset plus the rounded pixel X times units
            // per pixel. For example, Offset 2000, X 35.4 and 10 units per pixel give 2354.
            var start = Offset + (long)Math.Round(Mouse.GetPosition(Client).X * TimeUnitsPerPixel);

            if (CaptureMouse())
            {
                RaiseStartManipulation();
                _mMode = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ? MouseMode.ResizeAndCutL : MouseMode.ResizeL;
                _mStartMousePosition = start;
                TimelineItemMover.Separator = _mStartItem.Start;
                if (_mStartItem.IsPrevItemConnected)
                {
                    TimelineItemMover.MoveMode = ItemMoveMode.Adjustment;
                }
                Mouse.OverrideCursor = Cursors.SizeWE;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Mirrors the left-edge start for the right edge. The separator is the item's end, the
        /// dock offset is cleared, and Adjustment mode is used when the item is joined to its
        /// successor.
        /// </summary>
        protected void OnStartItemResizeRight(object sender, RoutedEventArgs e)
        {
            if (_mStartItem == null)
            {
                e.Handled = true;
                return;
            }

            Reset();
            var start = Offset +(long)Math.Round(Mouse.GetPosition(Client).X*TimeUnitsPerPixel);
            if (CaptureMouse())
            {
                RaiseStartManipulation();
                _mMode = MouseMode.ResizeR;
                _mStartMousePosition = start;
                TimelineItemMover.Separator = _mStartItem.End;
                _mStartItem.DockOffset = 0;
                if (_mStartItem.IsNextItemConnected)
                {
                    TimelineItemMover.MoveMode = ItemMoveMode.Adjustment;
                }
                Mouse.OverrideCursor = Cursors.SizeWE;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Prepares a resize of two joined items at their shared edge. If the pointer is over no
        /// item, it falls back to Pan mode on the source item and records the grab offset.
        /// Otherwise one item of the pair comes from the hit test or the event source, and the
        /// other is that item's `NextItem`.
        /// </summary>
        protected void OnTwoItemsResize(object sender, RoutedEventArgs e)
        {
            var mPos = Offset + (long)Math.Round(Mouse.GetPosition(Client).X * TimeUnitsPerPixel);
            Reset();
            _mStartItem = _mTimelineLayer.FindItemAt(mPos);
            if (_mStartItem == null)
            {
                _mStartItem = (TimelineEffectItem)e.OriginalSource;
                _mMode = MouseMode.Pan;
                _mStartMousePositionPx = Mouse.GetPosition(this);
                _mStartItem.MouseOffsetX = mPos - _mStartItem.Start;
                _mStartItem.DockOffset = 0;
                return;
            }

            // When the hit item differs from the event source, the source is used as `_mTemp`, and
            // its `NextItem` becomes the start item.
            if (_mStartItem != e.OriginalSource)
            {
                _mTemp = (TimelineEffectItem)e.OriginalSource;
                _mStartItem = _mTemp.NextItem as TimelineEffectItem;
            }
            else
            {
                _mTemp = _mStartItem.NextItem as TimelineEffectItem;
            }
            if (_mStartItem != null && _mTemp != null && CaptureMouse())
            {
                RaiseStartManipulation();
                _mMode = MouseMode.ResizeConnected;
                Mouse.OverrideCursor = Cursors.SizeWE;
                _mStartMousePosition = mPos;
                // The separator is the later of the two starts, which is the joint between the
                // pair.
                TimelineItemMover.Separator = _mStartItem.Start < _mTemp.Start ? _mTemp.Start : _mStartItem.Start;
                TimelineItemMover.MoveMode = ItemMoveMode.Adjustment;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Picks the item to act on and reports a `StartEdit` for every button, with a null context
        /// when there is no item. Only a left press while idle starts a `DragItem` gesture.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            var start = TimeForMousePosition(e);
            _scrollDelay = 0;
            var mouseItem = _mStartItem;
            // The hovered item is reused only if it is near the press time; otherwise a fresh hit
            // test at that time is done.
            if (mouseItem == null || !mouseItem.IsNear(start))
            {
                mouseItem = _mTimelineLayer.FindItemAt(TimeForMousePosition(e));
            }

            var editFlag = Modifier.None;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                editFlag = Modifier.ControlKey;
            }
            // If Ctrl and Shift are both held, Shift wins, because it is checked last.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                editFlag = Modifier.ShiftKey;
            }

            RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.StartEdit, mouseItem?.Context, _mTimelineLayer, editFlag));


            //mouse-handling für normale items
            if (_mMode == MouseMode.None && e.ChangedButton == MouseButton.Left)
            {
                Reset();

                var sel = TimelineSelection.Instance;
                // A press on empty space still drags the selection, anchored on the last selected
                // item, or on the first selected item if none is marked last.
                if (mouseItem == null && sel.Items.Count > 0)
                {
                    mouseItem = sel.LastSelectedItem?.EffectItem ?? sel.Items[0].EffectItem;
                }

                if (mouseItem != null && CaptureMouse())
                {
                    RaiseStartManipulation();
                    _mMode = MouseMode.DragItem;
                    _mStartMousePositionPx = e.GetPosition(this);
                    // The grab point inside the item. For example, with start 1000 and a press at
                    // 1250 it is 250. Moves later subtract it so the item keeps its place under
                    // the pointer.
                    mouseItem.MouseOffsetX = start - mouseItem.Start;
                    mouseItem.DockOffset = 0;
                }
            }

            if (e.ChangedButton == MouseButton.Right && e.ButtonState == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Asks listeners to show the effect of the item under the mouse; it does nothing over
        /// empty space.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (_mStartItem != null)
            {
                RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.ShowEffect, _mStartItem.Context, _mTimelineLayer, Modifier.None));
            }
        }

        /// <summary>
        /// `jumper` is the drag distance since the resize began; for `DragItem` it is not used. The
        /// same Shift, Ctrl and plain branches are repeated in `UpdateManipulation`, so keep the
        /// two in step.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var jumper = TimeForMousePosition(e) - _mStartMousePosition;
            switch (_mMode)
            {
                case MouseMode.None:
                    _mStartItem = _mTimelineLayer.FindItemAt(TimeForMousePosition(e));
                    break;
                case MouseMode.DragItem:
                    if (_scrollDelay > 0)
                    {
                        e.Handled = true;
                        _scrollDelay -= TimeUnits16;
                    }
                    else
                    {
                        var selection = TimelineSelection.Instance.Items;
                        if (selection.Count > 0)
                        {
                            // Moves the whole selection by the time that puts the reference item's
                            // grab point under the pointer. For example, mouse 3000, grab offset
                            // 250 and start 1000 give a shift of 1750, so the item starts at 2750.
                            var item = _mStartItem ?? TimelineSelection.Instance.LastSelectedItem?.EffectItem ?? selection[0].EffectItem;
                            TimelineItemMover.MoveSelection(TimeForMousePosition(e) - item.MouseOffsetX - item.Start, _mIgnorePositions);
                        }
                        else if (IsNearStartHeight())
                        {
                            // With no selection, the single item moves only while the pointer
                            // stays near the starting height.
                            TimelineItemMover.MoveItem(_mStartItem, TimeForMousePosition(e), _mIgnorePositions);
                        }
                        else
                        {
                            // Once the pointer leaves the track vertically, the local drag becomes
                            // a system drag-and-drop. `StartDragDrop` blocks inside `DoDragDrop`
                            // until the drop ends.
                            _mMode = MouseMode.DragAndDrop;
                            ReleaseMouseCapture();
                            StartDragDrop();
                        }
                    }
                    break;
                case MouseMode.ResizeAndCutL:
                    e.Handled = true;
                    // The dock offset is subtracted so the edge follows the pointer and not the
                    // docked position.
                    TimelineItemMover.ResizeLeft(_mStartItem, jumper - _mStartItem.DockOffset, _mIgnorePositions, false);
                    break;
                case MouseMode.ResizeL:
                    e.Handled = true;
                    // On an edge joined to the previous item, Shift moves the shared joint, Ctrl
                    // resizes both items as a pair, and no modifier resizes this item alone.
                    if (_mStartItem.IsPrevItemConnected)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            TimelineItemMover.MoveJoint((TimelineEffectItem)_mStartItem.PrevItem, _mStartItem, jumper, _mIgnorePositions);
                            break;
                        }
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            TimelineItemMover.ResizePair((TimelineEffectItem)_mStartItem.PrevItem, _mStartItem, jumper, _mIgnorePositions);
                            break;
                        }
                    }
                    TimelineItemMover.ResizeLeft(_mStartItem, jumper - _mStartItem.DockOffset, _mIgnorePositions, false);
                    break;
                case MouseMode.ResizeR:
                    e.Handled = true;
                    if (_mStartItem.IsNextItemConnected)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            TimelineItemMover.MoveJoint(_mStartItem, (TimelineEffectItem)_mStartItem.NextItem, jumper, _mIgnorePositions);
                            break;
                        }
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            TimelineItemMover.ResizePair(_mStartItem, (TimelineEffectItem)_mStartItem.NextItem, jumper, _mIgnorePositions);
                            break;
                        }
                    }
                    TimelineItemMover.ResizeRight(_mStartItem, jumper, _mIgnorePositions);
                    break;
                case MouseMode.ResizeConnected:
                    e.Handled = true;
                    // `ResizePair` always gets the earlier item first, whichever of the two was
                    // grabbed.
                    if (_mStartItem.Start < _mTemp.Start)
                    {
                        TimelineItemMover.ResizePair(_mStartItem, _mTemp, jumper, _mIgnorePositions);
                        break;
                    }
                    TimelineItemMover.ResizePair(_mTemp, _mStartItem, jumper, _mIgnorePositions);
                    break;
            }
        }

        /// <summary>
        /// Ends the gesture on left release. Resize modes also report the position change with the
        /// start item as source, restore the cursor, and put `MoveMode` back to Overwrite, undoing
        /// any Adjustment set when the resize began.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                switch (_mMode)
                {
                    case MouseMode.DragItem:
                    case MouseMode.DragAndDrop:
                        _mMode = MouseMode.None;
                        ReleaseMouseCapture();
                        RaiseEndManipulation();
                        break;

                    case MouseMode.ResizeL:
                    case MouseMode.ResizeR:
                    case MouseMode.ResizeConnected:
                    case MouseMode.ResizeAndCutL:
                        RaiseEvent(new RoutedEventArgs(TimelineBaseItem.ItemPostionChangedEvent, _mStartItem));
                        _mMode = MouseMode.None;
                        ReleaseMouseCapture();
                        Mouse.OverrideCursor = null;
                        TimelineItemMover.MoveMode = ItemMoveMode.Overwrite;
                        RaiseEndManipulation();
                        break;
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Inserts a dropped item according to its drop mode, or reports a switch when an above or
        /// below strip was entered. Data that is not an item container, or a track with no layer,
        /// leaves the event unhandled. A Replace drop over empty space returns early, without
        /// releasing the item or ending the manipulation.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            var dataContainer = e.Data.GetData(TimelineDataContainer.ItemFormat) as TimelineDataContainer;
            if(dataContainer?.Item == null || _mTimelineLayer == null)
                return;

            _mDropAnchor.Clear();
            var timelineLayer = _mTimelineLayer;
            var item = dataContainer.Item;
            var mousePosition = TimeForMousePosition(e);
            if (!DoDropAbove && !DoDropBelow)
            {
                switch (dataContainer.Mode)
                {
                    case TimelineDataContainer.DropMode.Normal:
                        AddItem(item);
                        RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Add, item.Context, timelineLayer, Modifier.None));
                        break;
                    case TimelineDataContainer.DropMode.Push:
                        AddItem(item);
                        // Push moves the following item right by the overlap so it starts where
                        // the dropped item ends. With no following item the drop is reported as a
                        // plain add.
                        if (item.NextItem != null)
                        {
                            // For example, if the dropped item ends at 1500 and the next item
                            // starts at 1200, the next item moves by 300. `MaxShowLength` is
                            // passed to `MoveItemBy` with the shift.
                            var offset = item.End - item.NextItem.Start;
                            item.NextItem.MoveItemBy(offset, TimeLine.MaxShowLength);
                            RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Move, item.Context, timelineLayer, Modifier.None));
                            break;
                        }
                        RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Add, item.Context, timelineLayer, Modifier.None));
                        break;
                    case TimelineDataContainer.DropMode.Squeeze:
                    {
                        long start;
                        long length;
                        // Squeeze ignores the item's own size: the item takes the start and length
                        // of the free range found at the drop time.
                        _mTimelineLayer.GetFreeRange(mousePosition, out start, out length);
                        item.Start = start;
                        item.Length = length;
                        AddItem(item);
                        RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.SqueezeIn, item.Context, timelineLayer, Modifier.None));
                        break;
                    }
                    case TimelineDataContainer.DropMode.Replace:
                    {
                        var mouseItem = _mTimelineLayer.FindItemAt(mousePosition);
                        if (mouseItem != null)
                        {
                            // The replaced item's layers and anchors are detached, and the Move
                            // event reports both the new item and the item it replaced.
                            mouseItem.RemoveLayers();
                            mouseItem.LoseAnchors();
                            AddItem(item);
                            RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Move, item.Context, mouseItem, _mTimelineLayer));
                            break;
                        }
                        return;
                    }
                    case TimelineDataContainer.DropMode.Blocked:
                        // A blocked drop empties the clipboard and ends the manipulation without
                        // releasing the item.
                        ClearClipboard();
                        RaiseEndManipulation();
                        return;
                }
            }
            else
            {
                // A drop on a strip does not add the item here; it only reports the switch, and
                // then both flags are cleared for the next drag.
                var effectAction = EffectItemChangedAction.Add;

                if (DoDropAbove)
                {
                    effectAction = EffectItemChangedAction.MoveUpSwitch;
                }

                if (DoDropBelow)
                {
                    effectAction = EffectItemChangedAction.MoveDownSwitch;
                }

                RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, effectAction, item.Context, timelineLayer, Modifier.None));
                DoDropAbove = false;
                DoDropBelow = false;
            }

            // Every successful path ends here. The item is released, and a layered item also
            // triggers a track change and a sub-tree rebuild.
            item.SetInactiv();
            RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Release, item.Context, timelineLayer, Modifier.None));

            e.Handled = true;

            if (item.IsLayered)
            {
                RaiseEvent(new RoutedEventArgs(ChangedTrackEvent, this));
                RaiseEvent(new RoutedEventArgs(RebuildSubTreeEvent, this));
            }

            RaiseEndManipulation();
        }

        /// <summary>
        /// Handles time inserted or removed at `start`; `end` is passed as the shift amount. A cut
        /// inside an item goes to that item's layers.
        /// </summary>
        internal override void InsertTimeAt(long start, long end)
        {
            var item = _mTimelineLayer.FindItemAt(start);
            // A cut inside an item, not on its start, is passed on to the item's own layers at the
            // offset relative to the item; every layer index is visited.
            if (item != null && item.Start != start)
            {
                var layerCount = item.GetRequiredLayers(1);
                for (var i = 0; i < layerCount; i++)
                {
                    item.GetLayer(i).UpdateTrack(start - item.Start, end);
                }
            }
            else
            {
                // At a boundary, a positive shift moves only the item ending just before `start`,
                // and a negative shift moves only the item beginning at `start`. In all other
                // cases, each of the two that exists is moved.
                var previousItem = _mTimelineLayer.FindItemAt(start - 1L);
                if (end > 0L && previousItem != null)
                {
                    item = null;
                }
                else if (end < 0L && item != null)
                {
                    previousItem = null;
                }
                if (previousItem != null)
                {
                    TimelineItemMover.ShiftItem(previousItem, end);
                }
                if (item != null)
                {
                    TimelineItemMover.ShiftItem(item, end);
                }
            }
        }

        /// <summary>
        /// Re-applies the current gesture with the extra time `mousex` from the caller. For
        /// resizes, that is added to the pointer's distance from the resize start; `DragItem` moves
        /// the selection by `mousex` alone. The cursor is set again because the resize modes expect
        /// SizeWE.
        /// </summary>
        internal override void UpdateManipulation(long mousex)
        {
            var currentMouse = Offset + (long)Math.Round(Mouse.GetPosition(Client).X * TimeUnitsPerPixel) - _mStartMousePosition;
            switch (_mMode)
            {
                case MouseMode.DragItem:
                    TimelineItemMover.MoveSelection(mousex, _mIgnorePositions);
                    break;
                case MouseMode.ResizeAndCutL:
                    TimelineItemMover.ResizeLeft(_mStartItem, currentMouse + mousex - _mStartItem.DockOffset, _mIgnorePositions, false);
                    Mouse.OverrideCursor = Cursors.SizeWE;
                    break;
                case MouseMode.ResizeL:
                    if (_mStartItem.IsPrevItemConnected)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            TimelineItemMover.MoveJoint((TimelineEffectItem)_mStartItem.PrevItem, _mStartItem, currentMouse + mousex, _mIgnorePositions);
                            break;
                        }
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            TimelineItemMover.ResizePair((TimelineEffectItem)_mStartItem.PrevItem, _mStartItem, currentMouse + mousex, _mIgnorePositions);
                            break;
                        }
                    }
                    TimelineItemMover.ResizeLeft(_mStartItem, currentMouse + mousex - _mStartItem.DockOffset, _mIgnorePositions, false);
                    Mouse.OverrideCursor = Cursors.SizeWE;
                    break;
                case MouseMode.ResizeR:
                    if (_mStartItem.IsNextItemConnected)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            TimelineItemMover.MoveJoint(_mStartItem, (TimelineEffectItem)_mStartItem.NextItem, currentMouse + mousex, _mIgnorePositions);
                            break;
                        }
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            TimelineItemMover.ResizePair(_mStartItem, (TimelineEffectItem)_mStartItem.NextItem, currentMouse + mousex, _mIgnorePositions);
                            break;
                        }
                    }
                    TimelineItemMover.ResizeRight(_mStartItem, currentMouse + mousex, _mIgnorePositions);
                    Mouse.OverrideCursor = Cursors.SizeWE;
                    break;
                case MouseMode.ResizeConnected:
                    if (_mStartItem.Start < _mTemp.Start)
                    {
                        TimelineItemMover.ResizePair(_mStartItem, _mTemp, currentMouse + mousex, _mIgnorePositions);
                        break;
                    }
                    TimelineItemMover.ResizePair(_mTemp, _mStartItem, currentMouse + mousex, _mIgnorePositions);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the snap list. With a selection, it starts from all magnetic positions and
        /// drops each selected item's stop positions, so items do not snap to their own edges, then
        /// removes duplicates. `List.Remove` deletes only the first match per call. Without a
        /// selection, the layer's own snap positions are used.
        /// </summary>
        private void Reset()
        {
            var sel = TimelineSelection.Instance.Items;
            if (sel.Count > 0)
            {
                _mIgnorePositions = TimelineLayer.TL.GetMagneticPositions(true);
                foreach (var i in sel)
                {
                    foreach (var point in i.EffectItem.GetStopPositionsForVerticalLine(0))
                    {
                        _mIgnorePositions.Remove(point);
                    }
                }
                _mIgnorePositions = ListHelper.RemoveDuplicates(_mIgnorePositions);
            }
            else
            {
                _mIgnorePositions = _mTimelineLayer.GetSnapPositions(0);
            }
        }

        /// <summary>
        /// Takes the hovered item off this track and runs a blocking system drag. Handlers of the
        /// Start event can change the drag data before it is wrapped.
        /// </summary>
        private void StartDragDrop()
        {
            if (_mStartItem == null || _mTimelineLayer == null)
                return;

            CaptureMouse();
            RaiseStartManipulation();
            var savedStart = _mStartItem.Start;
            var dragContainer = new TimelineDataContainer(_mStartItem, _mTimelineLayer);
            var dragArgs = new TimelineDragDropEventArgs(DragDropItemEvent, TimelineDragDropAction.Start, null, dragContainer, 0);
            RaiseEvent(dragArgs);
            RaiseEvent(new RoutedEventArgs(ChangedTrackEvent, this));
            // The item is removed before the drag, so the source track no longer holds it while it
            // hovers elsewhere.
            RemoveItem(_mStartItem);

            RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.UpdateReqiredClips, new List<IItemContent>(), null, Modifier.None));
            
            var result = DragDrop.DoDragDrop(this, new DataObject(TimelineDataContainer.ItemFormat, dragArgs.DragData), DragDropEffects.Move);
            // If nothing accepted the drop, the item is put back at its saved start and full
            // height, re-added, reported as added, and the manipulation is rolled back.
            if (result == DragDropEffects.None)
            {
                _mStartItem.Start = savedStart;
                _mStartItem.Height = ActualHeight;

                AddItem(_mStartItem);
                _mStartItem.SetInactiv();
                RaiseEvent(new EffectItemChangedEventArgs(EffectItemChangedEvent, EffectItemChangedAction.Add, _mStartItem.Context, _mTimelineLayer, Modifier.None));
                if (_mStartItem.IsLayered)
                {
                    RaiseEvent(new RoutedEventArgs(RebuildSubTreeEvent, this));
                }
                RaiseRollBack();
            }
            else
            {
                RaiseEndManipulation();
            }

            // Whatever the result, the gesture ends here, so the following mouse up finds the
            // track idle.
            _mMode = MouseMode.None;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// True when the pointer is within `MousePrecision` pixels of the client's vertical centre.
        /// For example, height 40 and precision 4 accept Y from 16 to 24.
        /// </summary>
        private bool IsNearVerticalCenter(DragEventArgs a)
        {
            var yPos = a.GetPosition(Client).Y;
            var halfPos = Client.ActualHeight / 2.0;
            if (halfPos - MousePrecision <= yPos && yPos <= halfPos + MousePrecision)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The tolerance is ten times `MousePrecision`. For example, precision 2 lets the pointer
        /// drift 19.9 pixels up or down before the drag turns into drag-and-drop.
        /// </summary>
        private bool IsNearStartHeight()
        {
            var yPos = Mouse.GetPosition(Client).Y;
            if (Math.Abs(_mStartMousePositionPx.Y - yPos) < 10.0 * MousePrecision)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reparents the hovering item into the clipboard canvas. A WPF element can have only one
        /// logical parent, so it is removed from its Canvas parent first. The canvas is re-aligned
        /// to the current offset before the add.
        /// </summary>
        private void MoveToClipboard(TimelineEffectItem item)
        {
            if (_mClipboard != null)
            {
                var left = -Offset/TimeUnitsPerPixel;
                Canvas.SetLeft(_mClipboard, left);
                var parent = LogicalTreeHelper.GetParent(item) as Canvas;
                if (parent != null)
                {
                    parent.Children.Remove(item);
                }
                _mClipboard.Children.Add(item);
            }
        }

        private void ClearClipboard()
        {
            _mClipboard?.Children.Clear();
        }

        /// <summary>
        /// Arms a below-drop only for drags that carry a timeline item container.
        /// </summary>
        private void HandleDropBelowDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(TimelineDataContainer.ItemFormat) != null)
            {
                DoDropBelow = true;
            }
        }

        private void HandleDropAboveDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(TimelineDataContainer.ItemFormat) != null)
            {
                DoDropAbove = true;
            }
        }

        /// <summary>
        /// Accepts only item containers. It refreshes the snap list and shares it with the anchor,
        /// and sizes the item to the client height. Only an entry near the centre line reports
        /// Over, and for new or outside items places the anchor and shows the item in the
        /// clipboard.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            var dragContainer = (TimelineDataContainer) e.Data.GetData(TimelineDataContainer.ItemFormat);
            if (dragContainer == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            Reset();
            _mDropAnchor.SetIgnorePositions(_mIgnorePositions);
            e.Effects = DragDropEffects.Copy;
            var item = dragContainer.Item;
            item.Height = Client.ActualHeight;
            dragContainer.SetLayer(_mTimelineLayer);
            if (IsNearVerticalCenter(e))
            {
                var mousePos = TimeForMousePosition(e);
                RaiseEvent(new TimelineDragDropEventArgs(DragDropItemEvent, TimelineDragDropAction.Over, e, dragContainer, mousePos));
                if (item.ItemState == ItemState.New || item.ItemState == ItemState.OutSide)
                {
                    _mDropAnchor.Update(e, mousePos);
                    MoveToClipboard(dragContainer.Item);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs on every drag move. It clears the item's preview and reports Over. New or outside
        /// items are then positioned by strip placement or by the anchor; an item in any other
        /// state empties the clipboard and refuses the drop.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            var dragContainer = (TimelineDataContainer)e.Data.GetData(TimelineDataContainer.ItemFormat);
            if (dragContainer == null)
                return;

            var trackItem = dragContainer.Item;
            dragContainer.SetLayer(_mTimelineLayer);
            trackItem.RemovePreview();
            var mousePos = TimeForMousePosition(e);
            RaiseEvent(new TimelineDragDropEventArgs(DragDropItemEvent, TimelineDragDropAction.Over, e, dragContainer, mousePos));
            if (trackItem.ItemState == ItemState.New || trackItem.ItemState == ItemState.OutSide)
            {
                if (DoDropBelow || DoDropAbove)
                {
                    // On a strip, a layer shorter than the item's minimal size refuses the drop.
                    if (_mTimelineLayer.Length < trackItem.MinimalSize)
                    {
                        e.Effects = DragDropEffects.None;
                        e.Handled = true;
                        return;
                    }
                    // The start is the pointer minus the grab offset, clamped at 0, then snapped.
                    // A negative snap result means no snap point, so the raw value is kept. For
                    // example, mouse 1200 and offset 300 give 900.
                    var length = mousePos - trackItem.MouseOffsetX;
                    length = length >= 0L ? length : 0L;
                    var basePosition = SnapUtility.GetSnapPosition(length, _mIgnorePositions);
                    if (basePosition < 0L)
                    {
                        basePosition = length;
                    }
                    trackItem.Start = basePosition;
                    trackItem.SetClipPosition(e);
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }
                // Scrolls the track when the pointer nears an edge. Then the anchor's result picks
                // Move or Copy as the shown effect.
                var scrollDelta = GetScrollDelta(mousePos);
                if (scrollDelta != 0L)
                {
                    Offset = NewOffset(Offset + scrollDelta);
                }
                MoveToClipboard(trackItem);
                var result = _mDropAnchor.Update(e, mousePos);
                e.Effects = result ? DragDropEffects.Move : DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            ClearClipboard();
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Undoes all hover state for an item container: anchor, item activity, clipboard and both
        /// strip flags.
        /// </summary>
        private void OnDragLeave(object sender, DragEventArgs e)
        {
            var dragContainer = (TimelineDataContainer)e.Data.GetData(TimelineDataContainer.ItemFormat);
            if (dragContainer == null)
            {
                return;
            }
            _mDropAnchor.Clear();
            dragContainer.Item.SetInactiv();
            ClearClipboard();
            DoDropAbove = false;
            DoDropBelow = false;
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }
}

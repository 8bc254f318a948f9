/*
 * Hosts the timeline editor: a tree of tracks beside a master track of sections, stops and
 * markers, plus a scroll bar and a playback cursor. Everything is positioned by two shared values:
 * Offset, the timeline position at the left edge, and TimeUnitsPerPixel, the scale. Child controls
 * raise routed events that the constructor catches; the handlers update the shared
 * TimelineSelection and then raise plain .NET events that the owning code handles. Menu and key
 * commands act on that selection or on the last right-click position. Changes of Offset, scale or
 * cursor rerun rendering, which recomputes the show length, follows the cursor and shifts the
 * stop-position canvas.
 */
namespace Sympholight.Timeline.View
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Torverex.Devices.Arrangement;
    using Sympholight.Properties;
    using Sympholight.Common.Utils;
    using TimeTreeViewItem = global::A.TimeTreeViewItem;
    using TimeTreeViewItemBase = global::A.TimeTreeViewItemBase;
    using TimelineTrackDropContainer = global::A.TimelineTrackDropContainer;
    using TrackHeaderItem = TimelineTrackHeader;
    using TrackReorderEventArgs = global::A.TrackReorderEventArgs;
    using AnimationTrack = Animation.TimelineChart;
    using SubTrackControl = SubTimelineTrack;
    using TimelineEffectControl = TimelineEffectItem;
    using Sympholight.Timeline.ViewModel;

    /// <summary>
    /// Interaction logic for TimeLine.xaml.
    /// </summary>
    public partial class TimeLine : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Menu items shown as children of the create-track-for-group menu entry;
        /// ContextMenuOnOpened copies them into that entry each time the context menu opens.
        /// </summary>
        public static readonly DependencyProperty CreateTrackForGroupMenuItemsProperty =
            DependencyProperty.Register(
                nameof(CreateTrackForGroupMenuItems),
                typeof(IList<MenuItem>),
                typeof(TimeLine));

        /// <summary>
        /// Timeline position of the playback cursor; -1 marks a deleted cursor and makes
        /// RenderMouseCursorPosition clear it instead of drawing it. Every change reruns
        /// RenderMouseCursorPosition through HandleCursorPositionChanged.
        /// </summary>
        public static readonly DependencyProperty CursorPositionProperty =
            DependencyProperty.Register(
                nameof(CursorPosition),
                typeof(long),
                typeof(TimeLine),
                new FrameworkPropertyMetadata((long)0, HandleCursorPositionChanged));

        /// <summary>
        /// When false, GetMagneticPositions returns an empty list. Changes of this property, like
        /// those of TrackCursor, are also reported through INotifyPropertyChanged under the
        /// property's name.
        /// </summary>
        public static readonly DependencyProperty EnableSnappingProperty =
            DependencyProperty.Register(nameof(EnableSnapping), typeof(bool), typeof(TimeLine), new FrameworkPropertyMetadata(true, HandlePropertyChanged));

        /// <summary>
        /// Longest item length found on the top-level tracks, written by CalculateLengths.
        /// </summary>
        public static readonly DependencyProperty LongestItemLengthProperty =
            DependencyProperty.Register(nameof(LongestItemLength), typeof(long), typeof(TimeLine), new FrameworkPropertyMetadata((long)0));

        public static readonly DependencyProperty MousePositionTextProperty =
            DependencyProperty.Register(nameof(MousePositionText), typeof(string), typeof(TimeLine));

        /// <summary>
        /// Read from settings once per process. ShowLengthProperty uses it as its default; that
        /// works because static initializers run in declaration order and this one comes first.
        /// </summary>
        internal static readonly long MaxShowLength = Settings.Default.MaxShowLength;

        /// <summary>
        /// Snap distance; together with the scale it also sets
        /// TimelineEffectControl.MinEffectLength.
        /// </summary>
        internal static readonly long SnapThreshold = Settings.Default.SnapThreshold;

        /// <summary>
        /// Timeline position shown at the left edge of the tracks. It binds two-way by default, and
        /// each change runs OnOffsetChanged.
        /// </summary>
        internal static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(
                nameof(Offset),
                typeof(long),
                typeof(TimeLine),
                new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleOffsetChanged));

        /// <summary>
        /// Registered under the name TimeUnitsPerPixel: the time units covered by one pixel, so a
        /// larger value zooms out. CoerceTimeUnitsPerPixel clamps each value into [MinimumScale,
        /// MaximumScale] before the change callback runs. The default 167000.0 matches the value
        /// Reset restores.
        /// </summary>
        internal static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register(nameof(TimeUnitsPerPixel), typeof(double), typeof(TimeLine), new FrameworkPropertyMetadata(167000.0, TimeUnitsPerPixelPropertyChangedCallback, CoerceTimeUnitsPerPixel));

        /// <summary>
        /// Total length the view offers, recomputed by CalculateLengths from the master track and
        /// the layers.
        /// </summary>
        internal static readonly DependencyProperty ShowLengthProperty =
            DependencyProperty.Register(nameof(ShowLength), typeof(long), typeof(TimeLine), new FrameworkPropertyMetadata(MaxShowLength));

        /// <summary>
        /// When true, RenderMouseCursorPosition scrolls the view to keep the cursor in sight;
        /// OnOffsetChanged switches it off when AutoDisableTrackCursor is set.
        /// </summary>
        internal static readonly DependencyProperty TrackCursorProperty =
            DependencyProperty.Register(nameof(TrackCursor), typeof(bool), typeof(TimeLine), new FrameworkPropertyMetadata(true, HandlePropertyChanged));

        /// <summary>
        /// Lower and upper bound that CoerceTimeUnitsPerPixel applies to the scale.
        /// </summary>
        private static readonly double MinimumScale = Settings.Default.MinimumScale;

        private static readonly double _maximumScale = Settings.Default.MaximumScale;
        /// <summary>
        /// Static, so one timer is shared by every TimeLine instance. It runs only between the
        /// start and end of a cursor drag and drives ScrollTimerTick.
        /// </summary>
        private static readonly DispatcherTimer _scrolltimer = new DispatcherTimer();

        /// <summary>
        /// True while the cursor is being dragged; RenderMouseCursorPosition then skips
        /// cursor-following so the view does not jump under the mouse.
        /// </summary>
        private bool _cursorMoving;
        /// <summary>
        /// Pixel width of the track area, set by RenderTracks. RightEdge, IsPositionVisible and
        /// RenderMouseCursorPosition use it to turn pixels into timeline units; it stays 0 until
        /// the first render.
        /// </summary>
        private double _currentTrackWidth;
        /// <summary>
        /// Set while InsertStart, InsertEnd or InsertMarker run, so CreateSection raises no
        /// CreateTimeMarker for stops inserted through those methods.
        /// </summary>
        private bool _ignoreStopContentSelection;
        /// <summary>
        /// Cache for the ScrollViewer property, filled on first access.
        /// </summary>
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// True while RenderMouseCursorPosition itself moves Offset; OnOffsetChanged reads it to
        /// tell that scroll apart from a user scroll.
        /// </summary>
        private bool _scrolling;
        /// <summary>
        /// Timeline position of the last right-click, taken in OnPreviewMouseDown; the stop and
        /// marker context commands check and act at this position.
        /// </summary>
        private long _currentRightClickPosition = Settings.Default.StartMarkerPosition;

        /// <summary>
        /// Value if the cursor position should be automatically disabled (when the cursor is move out of view)
        /// </summary>
        private bool autoDisableTrackCursor;

        public Func<bool> CanExecuteCreateEffectTemplate;

        /// <summary>
        ///    Gets object to manipute the selected items.
        /// </summary>
        private TimelineSelection timelineSelection;

        /// <summary>
        /// InitializeComponent must run first so the named parts _cursor and _partitionTrack exist
        /// before their events are subscribed. Routed events from child tracks, items, headers and
        /// fade regions bubble up to this control and reach the handlers registered with
        /// AddHandler.
        /// </summary>
        public TimeLine()
        {
            InitializeComponent();
            // Starts out with the shared selection singleton; SetSelection can replace it later
            // for this control only.
            this.Selection = TimelineSelection.Instance;
            TimelineHelper.Register(this);

            // Adds this instance's handler to the shared static timer. An interval of 500000 ticks
            // of 100 ns each is 50 ms.
            _scrolltimer.Tick += this.ScrollTimerTick;
            _scrolltimer.Interval = new TimeSpan(500000);
            this.AddHandler(TimeScaledControl.StartManipulationEvent, new RoutedEventHandler(this.OnManipulationStarted));
            this.AddHandler(TimeScaledControl.EndManipulationEvent, new RoutedEventHandler(this.OnManipulationFinished));
            this.AddHandler(TimeScaledControl.RollBackManipulationEvent, new RoutedEventHandler(this.OnManipulationRollBack));
            this.AddHandler(TimeScaledScrollBar.ScrollBarVisibilityChangedEvent, new RoutedEventHandler(this.OnScrollBarVisiblityChanged));
            this.AddHandler(TimelineTrack.RebuildSubTreeEvent, new RoutedEventHandler(this.OnRebuildSubTree));
            this.AddHandler(SubTrackControl.SubtrackMouseDownEvent, new RoutedEventHandler(this.OnSubtrackMouseDown));
            this.AddHandler(TimelineTrack.EffectItemChangedEvent, new EffectItemChangedEventHandler(this.OnItemsChanged));
            this.AddHandler(TimelineTrack.DragDropItemEvent, new TimelineDragDropEventHandler(this.OnItemDraged));
            this.AddHandler(TrackHeaderItem.ItemSelectionEvent, new RoutedEventHandler(this.OnTreeViewItemSelected));
            this.AddHandler(AnimationTrack.SelectionEvent, new RoutedEventHandler(this.OnAnimationSelection));
            this.AddHandler(AnimationTrack.AnimationChangedEvent, new AnimationKeyChangedEventHandler(this.OnAnimationChanged));
            this.AddHandler(TimelineBaseItem.ItemPostionChangedEvent, new RoutedEventHandler(this.OnItemPositionChanged));
            this.AddHandler(FadeRegion.ResizeEvent, new RoutedEventHandler(this.OnFadeRegionResize));
            this.AddHandler(TrackHeaderItem.IsModeChangedEvent, new TimeTreeViewItemModeEventHandler(this.OnTrackModeChanged));
            this.AddHandler(TrackHeaderItem.SettingsChangedEvent, new RoutedEventHandler(this.OnTreeViewItemSettingsChanged));

            // Dragging the cursor and clicking on the partition track both end in
            // CursorSetPositionFromMouse, which turns the mouse X into a timeline position.
            this._cursor.CursorPositionChanged += this.CursorSetPositionFromMouse;
            this._cursor.CursorDeleted += this.CursorDeleted;
            this._cursor.StartCursorManipulation += this.CursorStartCursorManipulation;
            this._cursor.EndCursorManipulation += this.CursorEndCursorManipulation;
            this._partitionTrack.SetCursor += this.CursorSetPositionFromMouse;
            this._partitionTrack.StartCursorManipulation += this.CursorStartCursorManipulation;

            this.AutoDisableTrackCursor = Settings.Default.AutoDisableTrackCursor;

            // The minimum effect length grows with the scale, so it covers a fixed number of
            // pixels; TimeUnitsPerPixelPropertyChangedCallback repeats this formula after every
            // zoom. Example: SnapThreshold 10, a divisor setting of 2 and scale 167000 give 10 *
            // 167000 / 2 = 835000.
            TimelineEffectControl.MinEffectLength = TimeLine.SnapThreshold * this.TimeUnitsPerPixel / Settings.Default.MinEffectLength;
        }

        /// <summary>
        ///   Gets or sets list of menu items for CreateTrackForGroup menu.
        /// </summary>
        public IList<MenuItem> CreateTrackForGroupMenuItems
        {
            get
            {
                return (IList<MenuItem>)this.GetValue(CreateTrackForGroupMenuItemsProperty);
            }

            set
            {
                this.SetValue(CreateTrackForGroupMenuItemsProperty, value);
            }
        }

        public long CursorPosition
        {
            get
            {
                return (long)this.GetValue(CursorPositionProperty);
            }

            set
            {
                this.SetValue(CursorPositionProperty, value);
            }
        }

        public bool EnableSnapping
        {
            get
            {
                return (bool)this.GetValue(EnableSnappingProperty);
            }

            set
            {
                this.SetValue(EnableSnappingProperty, value);
            }
        }

        public long LongestItemLength
        {
            get
            {
                return (long)this.GetValue(LongestItemLengthProperty);
            }

            set
            {
                this.SetValue(LongestItemLengthProperty, value);
            }
        }

        public string MousePositionText
        {
            get
            {
                return (string)this.GetValue(MousePositionTextProperty);
            }

            set
            {
                this.SetValue(MousePositionTextProperty, value);
            }
        }

        internal long Offset
        {
            get
            {
                return (long)this.GetValue(OffsetProperty);
            }

            set
            {
                this.SetValue(OffsetProperty, value);
            }
        }

        internal double TimeUnitsPerPixel
        {
            get
            {
                return (double)this.GetValue(ScaleProperty);
            }

            set
            {
                this.SetValue(ScaleProperty, value);
            }
        }

        internal long ShowLength
        {
            get
            {
                return (long)this.GetValue(ShowLengthProperty);
            }

            set
            {
                this.SetValue(ShowLengthProperty, value);
            }
        }

        internal bool TrackCursor
        {
            get
            {
                return (bool)this.GetValue(TrackCursorProperty);
            }

            set
            {
                this.SetValue(TrackCursorProperty, value);
            }
        }

        public double MaximumScale => _maximumScale;

        /// <summary>
        /// Timeline position at the right edge of the track area: Offset plus the track width
        /// converted to units, truncated. Example: Offset 0, width 1000 px and scale 167000 give
        /// 167,000,000.
        /// </summary>
        internal long RightEdge => this.Offset + (long)(this._currentTrackWidth * this.TimeUnitsPerPixel);

        /// <summary>
        ///   Gets or sets object to manipute the selected items.
        /// </summary>
        internal TimelineSelection Selection { get => this.timelineSelection; private set => this.timelineSelection = value; }

        /// <summary>
        /// Gets or sets a value indicating whether the cursor position should be automatically disabled (when the cursor is move out of view or when the timeline is reset)
        /// </summary>
        internal bool AutoDisableTrackCursor { get => this.autoDisableTrackCursor; set => this.autoDisableTrackCursor = value; }

        /// <summary>
        /// Finds the tree view's ScrollViewer on first use by going two levels down its visual tree
        /// (first child, then that child's first child) and caches it. The result is null when that
        /// element is not a ScrollViewer, and TrackListDragOver then does not scroll.
        /// </summary>
        private ScrollViewer ScrollViewer
        {
            get
            {
                if (this._scrollViewer == null)
                {
                    DependencyObject objectWithScrollBars = VisualTreeHelper.GetChild(this._treeView, 0);
                    this._scrollViewer = VisualTreeHelper.GetChild(objectWithScrollBars, 0) as ScrollViewer;
                }

                return this._scrollViewer;
            }
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Section lengths recorded in HandleAffectingItem and compared in HandleSectionChanged;
        /// null outside a master-track manipulation.
        /// </summary>
        private Dictionary<Section, long> _sectionLengthsAtStart;

        /// <summary>
        /// Marker selected when the manipulation began, and its position at that time, so
        /// HandleSectionChanged can report whether it moved.
        /// </summary>
        private ExclusiveStopPosition _markerAtStart;

        private long _markerPositionAtStart;

        /// <summary>
        /// Raised with the new cursor position, or -1 when the cursor is deleted. Like the other
        /// events given an empty delegate, it can be invoked without a null check.
        /// </summary>
        internal event Action<long> SetCursor = delegate { };

        internal event Action CursorManipulationStarted;

        internal event Action CursorManipulationFinished;

        internal event Action<EffectItemChangedEventArgs> ItemEvent = delegate { };

        internal event EventHandler<AnimationKeyChangedEventArgs> AnimationKeyEvent = delegate { };

        internal event Action<object, long> SegmentLengthChangedEvent;

        internal event Action<ExclusiveStopPosition> MarkerPositionChanged;

        internal event Action<long> CreateNewSectionEvent;

        internal event Action<object> SectionDeletedEvent;

        internal event Action<ExclusiveStopPosition> CreateTimeMarker;

        internal event Action<ExclusiveStopPosition> DeleteTimeMarker;

        internal event Action ScaleChangedEvent;

        internal event Action OffsetChangedEvent;

        internal event TimeTreeViewItemModeEventHandler TrackModeChangedEvent;

        internal event Action<IFadeRegion> FadeRegionResized;

        internal event Action<TimelineDragDropEventArgs> DragDropEvent;

        internal event Action StartManipulation = delegate { };

        internal event Action EndManipulation = delegate { };

        internal event Action RollBackManipulation = delegate { };

        internal event Action<TimelineLayer> DeletedLayer = delegate { };

        internal event Action<AnimationLayer> ChangeInterpolationType = delegate { };

        internal event EventHandler<TrackReorderEventArgs> Reorder;

        internal event Action<TimelineLayer, bool, LayoutGroup> CreateTrack;

        internal event EventHandler StartTransaction;

        internal event EventHandler CommitTransaction;

        internal event EventHandler UpdateCreateTrackForGroup;

        internal event Action<TimelineLayer> LayoutSettingsChanged = delegate { };

        internal event EventHandler CreatedEffectTemplate;

        internal event EventHandler ResizedEffectToFixtures;

        /// <summary>
        /// Appends a top-level track whose index and caption number equal the current item count,
        /// so a new track lands at the bottom. Does nothing before the tree view exists. The
        /// DragTrack subscription made here is undone in Clear and in RemoveTimeTreeViewItem.
        /// </summary>
        public void AddTrackForLayer(TimelineLayer layer)
        {
            if (this._treeView == null)
            {
                return;
            }

            TimeTreeViewItem item = new TimeTreeViewItem(layer, true, this._treeView.Items.Count);
            item.SetCaption(layer.Caption, this._treeView.Items.Count);

            item.DragTrack += this.DragTrackOn;
            this._treeView.Items.Add(item);
        }

        /// <summary>
        /// Sets offset to zero, sets scale to default and clears all events.
        /// </summary>
        public void Reset()
        {
            // Clear empties tracks and selection first. The view then returns to the start at the
            // default scale, and a single selection change is announced at the end.
            this.Clear();

            this.Offset = 0;
            this.TimeUnitsPerPixel = 167000.0;
            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        ///     Clears all tracks and events but sections and markers.
        /// </summary>
        public void Clear()
        {
            // Each item's DragTrack handler is removed before the items are dropped, matching the
            // subscription made in AddTrackForLayer.
            if (this._treeView != null)
            {
                foreach (object temp in this._treeView.Items)
                {
                    ((TimeTreeViewItem)temp).DragTrack -= this.DragTrackOn;
                }

                this._treeView.Items.Clear();
            }

            this.Selection.Clear();
        }

        public bool IsKeyFrameSelected
        {
            get
            {
                if (this.Selection.KeyFrame != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Forces a fresh build of the tree items.
        /// </summary>
        /// <param name="rebuildAll">if set to <see langword="true"/> rebuilds all items, otherwise just updates.</param>
        public void RebuildTree(bool rebuildAll = false)
        {
            // Order matters: items are rebuilt first, then the cursor is redrawn against the new
            // tree height, then captions are renumbered by position, and last the lengths are
            // recomputed from the updated layers.
            foreach (object o in this._treeView.Items)
            {
                (o as TimeTreeViewItem)?.UpdateItems(rebuildAll);
            }

            this.RenderMouseCursorPosition();
            this.UpdateTrackSelectionIndex();
            this.CalculateLengths();
        }

        /// <summary>
        /// Selects a given selection.
        /// </summary>
        /// <param name="selection">The new selection.</param>
        public void SetSelection(TimelineSelection selection)
        {
            // Replaces only this control's selection. Code that reads TimelineSelection.Instance,
            // such as GetCurrentSelectedTimeTreeViewItem and the create-track commands, still sees
            // the singleton.
            this.Selection = selection;
            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// Determines if the given timeline position is displayed by the current view.
        /// </summary>
        /// <param name="position">The position that should be tested.</param>
        /// <returns></returns>
        public bool IsPositionVisible(long position)
        {
            // Inclusive at both ends, and it uses the unrounded width in units, unlike the
            // truncated RightEdge. Example: Offset 1,000,000, width 100 px and scale 10,000 make
            // 1,000,000 through 2,000,000 visible.
            if (position >= this.Offset && position <= this.Offset + this._currentTrackWidth * this.TimeUnitsPerPixel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns all <see cref="TimelineLayer" /> that are visible in this Timeline (referred by <see cref="TimeTreeViewItem" />s).
        /// </summary>
        /// <returns>An enumerable of all <see cref="TimelineLayer" /> in timeline. This does not include non-tree view children.</returns>
        public ReadOnlyCollection<TimelineLayer> GetAllGroupLayers()
        {
            // Reads only the top-level items, each cast to TimeTreeViewItemBase. The returned list
            // is a snapshot, so later track changes do not show in it.
            List<TimelineLayer> layers = new List<TimelineLayer>();
            if (this._treeView != null)
            {
                foreach (TimeTreeViewItemBase item in this._treeView.Items)
                {
                    layers.Add(item.Layer);
                }
            }

            return layers.AsReadOnly();
        }

        public void ClearSectionsAndMarkers()
        {
            // The stop-position canvas is built from the master track, so it is redrawn after the
            // master track is cleared.
            this._masterTrack.ClearSectionsAndMarkers();
            this.RenderStopPositions();
        }

        public Section GetSection(int index)
        {
            return this._masterTrack.GetSection(index);
        }

        /// <summary>
        /// Adds a section to the master track and redraws the stop canvas; ignored while there is
        /// no master track.
        /// </summary>
        public void AddSegmentStop(long start, long length, string caption, bool skipPosition, object content)
        {
            if (this._masterTrack != null)
            {
                this._masterTrack.AddSegmentStop(start, length, caption, skipPosition, content);
                this.RenderStopPositions();
            }
        }

        /// <summary>
        /// Inserts a start stop (start) stop position.
        /// </summary>
        /// <param name="position">The position for the stop position to be inserted.</param>
        /// <returns></returns>
        public ExclusiveStopPosition InsertStart(long position)
        {
            // The flag is raised only around the insert, so a CreateSection call made during it
            // raises no CreateTimeMarker; the new stop is returned to the caller instead. Returns
            // null when there is no master track.
            ExclusiveStopPosition result = null;
            if (this._masterTrack != null)
            {
                this._ignoreStopContentSelection = true;
                result = this._masterTrack.InsertStart(position);
                this._ignoreStopContentSelection = false;
            }

            return result;
        }

        /// <summary>
        /// Inserts a end stop (JumpOut) stop position.
        /// </summary>
        /// <param name="position">The position for the stop position to be inserted.</param>
        /// <returns></returns>
        public ExclusiveStopPosition InsertEnd(long position)
        {
            // Same suppression of CreateTimeMarker as InsertStart, for an end stop.
            ExclusiveStopPosition result = null;
            if (this._masterTrack != null)
            {
                this._ignoreStopContentSelection = true;
                result = this._masterTrack.InsertEnd(position);
                this._ignoreStopContentSelection = false;
            }

            return result;
        }

        /// <summary>
        /// Inserts a Marker (OnJump) stop position.
        /// </summary>
        /// <param name="position">The position for the stop position to be inserted.</param>
        /// <returns></returns>
        public ExclusiveStopPosition InsertMarker(long position, string name)
        {
            // Same suppression of CreateTimeMarker as InsertStart, for a named marker.
            ExclusiveStopPosition result = null;
            if (this._masterTrack != null)
            {
                this._ignoreStopContentSelection = true;
                result = this._masterTrack.InsertMarker(position, name);
                this._ignoreStopContentSelection = false;
            }

            return result;
        }

        /// <summary>
        /// Wires the parts that need the template. The partition track gets the cursor,
        /// stop-position changes reach the tracks through OnStopPositionsChanged, and the master
        /// track gets its back-reference. TimelineLayer.TL is static, so it refers to the last
        /// TimeLine that applied its template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._partitionTrack.RegisterCursor(this._cursor);
            this._masterTrack.StopPositions.CollectionChanged += this.OnStopPositionsChanged;
            this._masterTrack.ParentTimeline = this;
            TimelineLayer.TL = this;
        }

        /// <summary>
        /// The static property callbacks below cast the changed object to TimeLine and call the
        /// matching instance method.
        /// </summary>
        protected static void HandleOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeLine)d).OnOffsetChanged();
        }

        protected static void HandleCursorPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeLine)d).RenderMouseCursorPosition();
        }

        protected static void HandlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeLine)d).OnPropertyChanged(e.Property.Name);
        }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            // RenderTracks runs first so _currentTrackWidth holds the current width before
            // OnOffsetChanged uses it for cursor-following and the stop canvas shift.
            this.RenderTracks();
            this.OnOffsetChanged();

            base.OnRender(drawingContext);
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The scroll bar's geometry depends on the control size, so it is redrawn on every
            // resize.
            this._scrollBar.RenderScrollBar();
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Taken in the preview phase, before the context menu opens and its CanExecute
            // handlers read it. The value is truncated: Offset 1,000,000, X 10.6 px and scale
            // 167000 give 1,000,000 + 1,770,200 = 2,770,200.
            if (e.ChangedButton == MouseButton.Right)
            {
                this._currentRightClickPosition = (long)(this.Offset + e.GetPosition(this._masterTrack).X * this.TimeUnitsPerPixel);
            }
        }

        /// <inheritdoc />
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the parent of the clicked element. Reaching a
            // PartitionTrack means the double-click landed on it; reaching this TimeLine first, or
            // the root, leaves parent null and nothing happens.
            DependencyObject parent = VisualTreeHelper.GetParent((UIElement)e.OriginalSource);
            for (; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is PartitionTrack)
                {
                    break;
                }

                if (parent is TimeLine)
                {
                    parent = null;
                    break;
                }
            }

            if (parent != null)
            {
                // The position includes Offset, like the right-click and cursor positions, so it
                // is an absolute timeline position.
                this._masterTrack.InsertMarker(this.Offset + (long)Math.Round(e.GetPosition(this._masterTrack).X * this.TimeUnitsPerPixel), string.Empty);
            }
        }

        /// <summary>
        /// Collects snap targets: the cursor position, the snap positions of every top-level layer
        /// and the master track's positions, sorted ascending. With snapping off the list stays
        /// empty. Duplicates are dropped only when removeDuplicates is true.
        /// </summary>
        internal List<long> GetMagneticPositions(bool removeDuplicates = true)
        {
            List<long> magneticLocations = new List<long>();

            if (this.EnableSnapping)
            {
                magneticLocations.Add(this.CursorPosition);

                if (this._treeView != null)
                {
                    foreach (TimeTreeViewItemBase item in this._treeView.Items)
                    {
                        magneticLocations.AddRange(item.Layer.GetSnapPositions(0));
                    }
                }

                if (this._masterTrack != null)
                {
                    magneticLocations.AddRange(this._masterTrack.GetMagneticPositions());
                }

                magneticLocations.Sort();

                if (removeDuplicates)
                {
                    return magneticLocations.RemoveDuplicates();
                }
            }

            return magneticLocations;
        }

        /// <summary>
        /// Rebuilds the canvas from scratch with a fresh visualization for every stop position,
        /// then shifts the canvas so the visible window starts at Offset.
        /// </summary>
        internal void RenderStopPositions()
        {
            this._masterTrackStopPositionList.Children.Clear();

            foreach (StopPosition stopPosition in this._masterTrack.StopPositions)
            {
                this._masterTrackStopPositionList.Children.Add(stopPosition.GetVisualization());
            }

            // The stop-position canvas is shifted left by the offset in pixels plus a fixed
            // margin, so markers line up with the track area. Example: Offset 1,670,000 at 167000
            // units per pixel gives 10 + 18 = 28 pixels. OnOffsetChanged uses the same margin of 18
            // for the same canvas.
            double newOffset = Math.Floor(this.Offset / this.TimeUnitsPerPixel) + 18;
            Canvas.SetLeft(this._masterTrackStopPositionList, -newOffset);
        }

        /// <summary>
        /// Makes the section the only selected element and announces the change.
        /// </summary>
        internal void SelectMarker(Section section)
        {
            this.Selection.Clear();
            this.Selection.Section = section;
            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// Makes the marker the only selected element and announces the change.
        /// </summary>
        internal void SelectMarker(ExclusiveStopPosition marker)
        {
            this.Selection.Clear();
            this.Selection.Marker = marker;
            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// Asks each top-level track to scroll the span from offset to offset + length into view.
        /// </summary>
        internal void ScrollVisibleArea(long offset, long length)
        {
            if (this._treeView != null)
            {
                foreach (TimeTreeViewItemBase item in this._treeView.Items)
                {
                    item.Track.ScrollToVisible(offset, length);
                }
            }
        }

        /// <summary>
        /// Entry point for other classes to rerun CalculateLengths.
        /// </summary>
        internal void UpdateLengths()
        {
            this.CalculateLengths();
        }

        internal void RaiseStartManipulation()
        {
            this.StartManipulation.Invoke();
        }

        internal void RaiseEndManipulation()
        {
            this.EndManipulation.Invoke();
        }

        /// <summary>
        /// Reports the section's content object, not the section itself, together with its new
        /// length.
        /// </summary>
        internal void SectionLengthChanged(Section section)
        {
            this.SegmentLengthChangedEvent?.Invoke(section.Content, section.Length);
        }

        internal void OnMarkerPositionChanged(ExclusiveStopPosition marker)
        {
            this.MarkerPositionChanged?.Invoke(marker);
        }

        internal void SectionDeleted(Section section)
        {
            this.SectionDeletedEvent?.Invoke(section.Content);
        }

        internal void CreateNewSection(long position)
        {
            this.CreateNewSectionEvent?.Invoke(position);
        }

        /// <summary>
        /// Skipped while _ignoreStopContentSelection is set, so stops added through InsertStart,
        /// InsertEnd or InsertMarker raise no CreateTimeMarker.
        /// </summary>
        internal void CreateSection(ExclusiveStopPosition stopPosition)
        {
            if (!this._ignoreStopContentSelection)
            {
                this.CreateTimeMarker?.Invoke(stopPosition);
            }
        }

        internal void DeleteSection(ExclusiveStopPosition stopPosition)
        {
            this.DeleteTimeMarker?.Invoke(stopPosition);
        }

        /// <summary>
        /// Runs after coercion, so it sees the clamped value. It recomputes the minimum effect
        /// length with the constructor's formula, redraws the stop canvas at the new scale, then
        /// raises ScaleChangedEvent.
        /// </summary>
        private static void TimeUnitsPerPixelPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            TimeLine timeLine = (TimeLine)dependencyObject;

            TimelineEffectControl.MinEffectLength = TimeLine.SnapThreshold * timeLine.TimeUnitsPerPixel / Settings.Default.MinEffectLength;

            timeLine.RenderStopPositions();
            timeLine.CallScaleChanged();
        }

        /// <summary>
        /// Clamps the requested scale: a value below MinimumScale becomes MinimumScale, one above
        /// MaximumScale becomes MaximumScale, and anything in between passes unchanged. Reset's
        /// 167000.0 goes through the same clamp.
        /// </summary>
        private static object CoerceTimeUnitsPerPixel(DependencyObject dependencyObject, object baseValue)
        {
            double val = (double)baseValue;
            if (val < MinimumScale)
            {
                val = MinimumScale;
            }
            else if (val > _maximumScale)
            {
                val = _maximumScale;
            }

            return val;
        }

        private void ExecutedCreateTemplate(object sender, ExecutedRoutedEventArgs e)
        {
            this.CreatedEffectTemplate?.Invoke(this, e);
        }

        /// <summary>
        /// Enabled only when the command parameter is an effect outside an ItemLayer; otherwise
        /// CanExecute keeps its default of false.
        /// </summary>
        private void CanExecuteResizeEffect(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter is TimelineEffectItem effect && !(effect.ParentLayer is ItemLayer))
            {
                e.CanExecute = true;
            }
        }

        private void ExecutedResizeEffect(object sender, ExecutedRoutedEventArgs e)
        {
            this.ResizedEffectToFixtures?.Invoke(this, e);
        }

        /// <summary>
        /// Keeps the layer context's IsExpanded in step with the tree item; items without a layer
        /// or context are ignored. OnTrackExpanded does the same for expanding.
        /// </summary>
        private void OnTrackCollapsed(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TimeTreeViewItem item && item.Layer?.Context != null)
            {
                item.Layer.Context.IsExpanded = false;
            }
        }

        private void OnTrackExpanded(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TimeTreeViewItem item && item.Layer?.Context != null)
            {
                item.Layer.Context.IsExpanded = true;
            }
        }

        /// <summary>
        /// Runs the drag of a track header through a drop container over the tree view. Reorder is
        /// raised with the layer context and the target index only when PerformDragDrop returns
        /// true; the tree itself is not rearranged here.
        /// </summary>
        private void DragTrackOn(TimeTreeViewItem item)
        {
            TimelineTrackDropContainer dropContainer = new TimelineTrackDropContainer(item, this._treeView);
            if (dropContainer.PerformDragDrop())
            {
                this.Reorder?.Invoke(this, new TrackReorderEventArgs(item.Layer.Context, dropContainer.DropIndex));
            }
        }

        /// <summary>
        /// Refuses drags that carry neither timeline data nor a track. Otherwise it leaves the
        /// effect unchanged and scrolls the track list when the pointer is near its top or bottom.
        /// </summary>
        private void TrackListDragOver(object sender, DragEventArgs e)
        {
            TimelineDataContainer timelineDataContainer =
                (TimelineDataContainer)e.Data.GetData(CommonMime.TimelineDataContainerProperty);
            TimeTreeViewItem trackItem = (TimeTreeViewItem)e.Data.GetData(CommonMime.TimelineTrackContainer);

            if (timelineDataContainer == null && trackItem == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            Point pos = e.GetPosition(this._treeView);

            if (this.ScrollViewer != null)
            {
                double verticalOffset = 0;

                // Within 20 px of the bottom, or below the viewport, the list scrolls down 10 px;
                // within 20 px of the top it scrolls up 10 px. Example: viewport height 300 and
                // pointer Y 290 give 10 < 20, so the offset grows by 10.
                if (this.ScrollViewer.ViewportHeight - pos.Y < 20)
                {
                    verticalOffset = 10;
                }
                else if (pos.Y < 20)
                {
                    verticalOffset = -10;
                }

                // The step is nonzero only in an edge zone; the target offset is then clamped into
                // [0, ScrollableHeight].
                if (Math.Abs(verticalOffset) > 1)
                {
                    verticalOffset = verticalOffset + this.ScrollViewer.VerticalOffset;

                    if (verticalOffset < 0)
                    {
                        verticalOffset = 0;
                    }
                    else if (verticalOffset > this.ScrollViewer.ScrollableHeight)
                    {
                        verticalOffset = this.ScrollViewer.ScrollableHeight;
                    }

                    this.ScrollViewer.ScrollToVerticalOffset(verticalOffset);
                }
            }
        }

        /// <summary>
        /// ShowLength becomes the largest of the master track length and each top-level layer's
        /// end. LongestItemLength becomes the longest item on those layers' tracks. Example: master
        /// length 500 and layer ends 400 and 900 give ShowLength 900.
        /// </summary>
        private void CalculateLengths()
        {
            long showLength = this._masterTrack.CalculateLength();
            long longestItemLength = 0;

            foreach (TimeTreeViewItemBase item in this._treeView.Items)
            {
                if (item.Layer != null)
                {
                    long endPos = item.Layer.GetEnd();
                    if (endPos > showLength)
                    {
                        showLength = endPos;
                    }

                    if (item.Track != null)
                    {
                        for (int i = 0; i < item.Track.Items.Count; i++)
                        {
                            longestItemLength = Math.Max(longestItemLength, item.Track.Items[i].Length);
                        }
                    }
                }
            }

            this.ShowLength = showLength;
            // When no track holds items, LongestItemLength keeps its previous value.
            if (longestItemLength > 0)
            {
                // alternating sets to ensure OnPropertyChanged is always called...
                this.LongestItemLength = 0;
                this.LongestItemLength = longestItemLength;
            }
        }

        /// <summary>
        /// Draws the cursor and, when TrackCursor is on and no drag is running, scrolls the view to
        /// keep it in sight. A negative position clears the cursor instead.
        /// </summary>
        private void RenderMouseCursorPosition()
        {
            if (this.CursorPosition >= 0)
            {
                // calculates the position of the cursor relative to the upper left corner of the timeline
                if (this.TrackCursor && !this._cursorMoving)
                {
                    // The margin is one fifteenth of the width. Example: width 1500 px and scale
                    // 1000 give a 100 px margin and availableDistance 1,400,000. A cursor more
                    // than 1,400,000 past Offset moves Offset on by 1,300,000, which leaves the
                    // cursor about 100 px from the left edge.
                    double smallDistacnce = this._currentTrackWidth / 15;
                    double availableDistance = (this._currentTrackWidth - smallDistacnce) * this.TimeUnitsPerPixel;
                    if (this.CursorPosition - this.Offset > availableDistance)
                    {
                        // _scrolling marks this Offset change as cursor-following. Setting Offset
                        // runs OnOffsetChanged at once, and it reads the flag before the nested
                        // render resets it, so TrackCursor is not auto-disabled.
                        this._scrolling = true;
                        this.Offset += (long)(availableDistance - smallDistacnce * this.TimeUnitsPerPixel);
                    }
                    else if (this.CursorPosition < this.Offset)
                    {
                        this._scrolling = true;
                        // When the cursor is left of the view, Offset goes one margin before it,
                        // never below 0. Example: cursor 50,000 with a 100,000-unit margin gives
                        // Offset 0.
                        long smallOffset = this.CursorPosition - (long)(smallDistacnce * this.TimeUnitsPerPixel);
                        this.Offset = Math.Max(smallOffset, 0);
                    }
                }

                // calculates the position of the cursor on the Canvas
                double topOffset = (this.CursorPosition - this.Offset) / this.TimeUnitsPerPixel;
                // The cursor line spans the tree's desired height plus the master track. Example:
                // position 2,000,000, Offset 1,000,000 and scale 10,000 place it 100 px in.
                double length = this._treeView.DesiredSize.Height + this._masterTrack.ActualHeight;
                this._cursor.UpdatePosition(topOffset, length);
            }
            else
            {
                this._cursor.ClearCanvas();
            }

            // Reset here as well as in any nested call, so the flag never outlasts this render.
            this._scrolling = false;
        }

        /// <summary>
        /// Keeps a fixed 20 px column beside the tracks. Each top-level item gets the tree width
        /// minus 20 as its visible length, the _timelineTrack grid column is set to 20, and the
        /// width is stored for unit conversions elsewhere.
        /// </summary>
        private void RenderTracks()
        {
            const double minimalOffset = 20;
            double trackWidth = this._treeView.ActualWidth - minimalOffset;

            foreach (object item in this._treeView.Items)
            {
                ((TimeTreeViewItemBase)item).SetVisibleLength(trackWidth);
            }

            this._timelineTrack.Width = new GridLength(minimalOffset);
            this._currentTrackWidth = trackWidth;
        }

        /// <summary>
        /// Renumbers every top-level caption by its current index, which keeps the numbers
        /// consecutive after reorders or removals.
        /// </summary>
        private void UpdateTrackSelectionIndex()
        {
            for (int i = 0; i < this._treeView.Items.Count; i++)
            {
                TimeTreeViewItemBase item = (TimeTreeViewItemBase)this._treeView.Items[i];
                item.SetCaption(item.Layer.Caption, i);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void CallOffsetChanged()
        {
            this.OffsetChangedEvent?.Invoke();
        }

        private void CallScaleChanged()
        {
            this.ScaleChangedEvent?.Invoke();
        }

        /// <summary>
        /// Turns the mouse X over the partition track into a timeline position: Offset plus X times
        /// the scale, rounded. Example: Offset 1,000,000, X 10.6 and scale 10,000 give 1,106,000.
        /// </summary>
        private void CursorSetPositionFromMouse()
        {
            long rawCursorPosition = this.Offset + (long)Math.Round(Mouse.GetPosition(this._partitionTrack).X * this.TimeUnitsPerPixel);

            // Zeitstrahl kann sonst auch negative Zeiten zurückgeben, die aber nicht registriert werden.
            // Cursor folgt dann der Maus aber bleibt stehen, wenn sie wieder im positiven Bereich ist.
            if (rawCursorPosition < 0)
            {
                rawCursorPosition = 0;
            }

            // Setting the property renders only when the value changes, so the explicit render
            // below also covers a click at the same position. SetCursor then reports the final
            // value.
            this.CursorPosition = rawCursorPosition;

            this.RenderMouseCursorPosition();
            this.SetCursor(this.CursorPosition);
        }

        /// <summary>
        /// -1 is the deleted-cursor value: the render clears the cursor canvas and listeners
        /// receive -1.
        /// </summary>
        private void CursorDeleted()
        {
            this.CursorPosition = -1;

            this.RenderMouseCursorPosition();
            this.SetCursor(-1);
        }

        /// <summary>
        /// The shared scroll timer runs only during a cursor drag, so ScrollTimerTick can move the
        /// view while the cursor is held.
        /// </summary>
        private void CursorStartCursorManipulation()
        {
            this._cursorMoving = true;

            _scrolltimer.Start();
            this.CursorManipulationStarted?.Invoke();
        }

        private void CursorEndCursorManipulation()
        {
            this._cursorMoving = false;

            _scrolltimer.Stop();
            this.CursorManipulationFinished?.Invoke();
        }

        /// <summary>
        /// Unsubscribes the drag handler and removes the item from the tree only when it is not a
        /// sub-track, then raises DeletedLayer for its layer in either case. A null item is
        /// ignored.
        /// </summary>
        private void RemoveTimeTreeViewItem(TimeTreeViewItem treeViewItem)
        {
            if (treeViewItem != null)
            {
                treeViewItem.DragTrack -= this.DragTrackOn;

                if (!treeViewItem.IsSubTrack)
                {
                    this._treeView.Items.Remove(treeViewItem);
                }

                this.DeletedLayer?.Invoke(treeViewItem.Layer);
            }
        }

        private void DeleteCmdCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Selection.CanDelete();
        }

        /// <summary>
        /// Deletes exactly one kind of selection, in this order of priority: key frame, animation,
        /// effect items, sub-layer, layer, section, marker. The animation, item and layer branches
        /// are bracketed by StartManipulation and EndManipulation; the key frame, section and
        /// marker branches are not. A selection change is raised in every case, even when nothing
        /// matched.
        /// </summary>
        private void DeleteCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            if (this.Selection.KeyFrame != null)
            {
                this.Selection.KeyFrame.Delete();
                this.Selection.KeyFrame = null;
            }
            else if (this.Selection.Animation != null)
            {
                this.StartManipulation.Invoke();
                this.DeletedLayer.Invoke(this.Selection.Animation);
                this.Selection.Animation = null;
                this.EndManipulation.Invoke();
            }
            else if (this.Selection.Items.Count > 0)
            {
                this.StartManipulation.Invoke();
                // Iterates over a copy because RemoveItem changes the selection's item list during
                // the loop.
                foreach (IItemContent item in this.Selection.Items.ToList())
                {
                    this.Selection.RemoveItem(item);
                    item.EffectItem.Delete();
                }

                // The tree is rebuilt once after all deletes, so tracks and lengths reflect every
                // removed item.
                this.RebuildTree();
                this.EndManipulation.Invoke();
            }
            else if (this.Selection.SubLayer != null && this._treeView.SelectedItem != null)
            {
                this.StartManipulation.Invoke();
                this.DeletedLayer.Invoke(this.Selection.SubLayer);
                this.EndManipulation.Invoke();
            }
            else if (this.Selection.Layer != null && this._treeView.SelectedItem != null)
            {
                this.StartManipulation.Invoke();
                this.RemoveTimeTreeViewItem((TimeTreeViewItem)this._treeView.SelectedItem);
                this.Selection.Layer = null;
                this.EndManipulation.Invoke();
            }
            else if (this.Selection.Section != null)
            {
                this._masterTrack.DeleteSelectedSection();
                this.Selection.Section = null;
            }
            else if (this.Selection.Marker != null)
            {
                this._masterTrack.DeleteMarker(this.Selection.Marker);
            }

            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// Allowed only for the last selected effect when it sits in an ItemLayer, starts at 0 and
        /// is not yet anchored left.
        /// </summary>
        private void AnchorSelectedItemLeftCmdCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            TimelineEffectItem effectItem = this.Selection.LastSelectedItem?.EffectItem;

            if (effectItem != null &&
                !effectItem.IsAnchoredLeft &&
                effectItem.ParentLayer is ItemLayer &&
                effectItem.Start == 0)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Mirror of the left case: the effect must end exactly at its parent layer's length and
        /// not be anchored right.
        /// </summary>
        private void AnchorSelectedItemRightCmdCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            TimelineEffectItem effectItem = this.Selection.LastSelectedItem?.EffectItem;

            if (effectItem != null &&
                !effectItem.IsAnchoredRight &&
                effectItem.ParentLayer is ItemLayer &&
                effectItem.ParentLayer.Length == effectItem.End)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Changes no anchors here; it raises ItemEvent with AnchorItemLeft for all selected items
        /// and the selected layer. The right-anchor and remove-anchor commands work the same way.
        /// </summary>
        private void AnchorSelectedItemLeftCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            if (this.Selection.Items.Count > 0)
            {
                this.ItemEvent(new EffectItemChangedEventArgs(TimelineTrack.EffectItemChangedEvent, EffectItemChangedAction.AnchorItemLeft, this.Selection.BaseItems, this.Selection.Layer, Modifier.None));
            }
        }

        private void AnchorSelectedItemRightCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            if (this.Selection.LastSelectedItem != null)
            {
                this.ItemEvent(new EffectItemChangedEventArgs(TimelineTrack.EffectItemChangedEvent, EffectItemChangedAction.AnchorItemRight, this.Selection.BaseItems, this.Selection.Layer, Modifier.None));
            }
        }

        /// <summary>
        /// Enabled when the last selected effect may lose anchors and has at least one anchor.
        /// </summary>
        private void RemoveSelectedItemAnchorsCmdCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            TimelineEffectItem effectItem = this.Selection.LastSelectedItem?.EffectItem;
            if (effectItem != null && effectItem.CanLooseAnchors)
            {
                if (effectItem.IsAnchoredLeft || effectItem.IsAnchoredRight)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        private void RemoveSelectedItemAnchorsCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            if (this.Selection.LastSelectedItem != null)
            {
                this.ItemEvent(new EffectItemChangedEventArgs(TimelineTrack.EffectItemChangedEvent, EffectItemChangedAction.RemoveAnchors, this.Selection.BaseItems, this.Selection.Layer, Modifier.None));
            }
        }

        /// <summary>
        /// The stop and marker commands below check and act at the last right-click position; the
        /// master track decides whether each is allowed.
        /// </summary>
        private void AddStopCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanAddStop(this._currentRightClickPosition);
        }

        private void AddStopCmdExcecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.AddSegmentStop(this._currentRightClickPosition);
        }

        private void DeleteStopCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanDeleteStop();
        }

        private void DeleteStopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.DeleteStop();
        }

        private void MarkAsStartCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanMarkAsStart(this._currentRightClickPosition);
        }

        private void MarkAsStartCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.InsertStart(this._currentRightClickPosition);
        }

        private void MarkAsStopCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanMarkAsStop(this._currentRightClickPosition);
        }

        private void MarkAsStopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.InsertEnd(this._currentRightClickPosition);
        }

        private void InsertMarkerCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanInsertMarker(this._currentRightClickPosition);
        }

        private void InsertMarkerCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.AddMarker(this._currentRightClickPosition);
        }

        private void RemoveLoopStopsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanResetLoop();
        }

        private void RemoveLoopStopsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.RemoveLoopStops();
        }

        private void DeleteMarkerCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._masterTrack.CanDeleteMarker();
        }

        private void DeleteMarkerCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this._masterTrack.DeleteMarker();
        }

        private void LinearInterpolationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Selection.CanSetLinearInterpolation();
        }

        /// <summary>
        /// The chart type is set on the selected animation layer before ChangeInterpolationType is
        /// raised, so listeners see the new type.
        /// </summary>
        private void LinearInterpolationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AnimationLayer animationLayer = this.Selection.Animation;
            if (animationLayer != null)
            {
                animationLayer.ChartType = ChartTypes.Linear;
                this.ChangeInterpolationType(animationLayer);
            }
        }

        private void StepInterpolationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Selection.CanSetStepInterpolation();
        }

        private void StepInterpolationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AnimationLayer animationLayer = this.Selection.Animation;
            if (animationLayer != null)
            {
                animationLayer.ChartType = ChartTypes.Step;
                this.ChangeInterpolationType(animationLayer);
            }
        }

        /// <summary>
        /// The create and delete track commands test the shared selection singleton, not
        /// this.Selection.
        /// </summary>
        private void CanExecuteCreateTrackAbove(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TimelineSelection.Instance.Layer != null;
        }

        /// <summary>
        /// In CreateTrack, true means above the selected layer and false below; a null group asks
        /// for a plain track.
        /// </summary>
        private void ExecutedCreateTrackAbove(object sender, ExecutedRoutedEventArgs e)
        {
            TimelineLayer layer = TimelineSelection.Instance.Layer;
            if (layer == null)
            {
                return;
            }

            this.CreateTrack?.Invoke(layer, true, null);
        }

        private void CanExecuteCreateTrackBelow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TimelineSelection.Instance.Layer != null;
        }

        private void ExecutedCreateTrackBelow(object sender, ExecutedRoutedEventArgs e)
        {
            TimelineLayer layer = TimelineSelection.Instance.Layer;
            if (layer == null)
            {
                return;
            }

            this.CreateTrack?.Invoke(layer, false, null);
        }

        private void CanExecuteDeleteTrack(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TimelineSelection.Instance.Layer != null;
        }

        /// <summary>
        /// When the tree's selected item is a track, this follows the sub-layer and layer branches
        /// of DeleteCmdExecuted. Otherwise it looks up the top-level item for the selected layer
        /// and removes that item.
        /// </summary>
        private void ExecutedDeleteTrack(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._treeView.SelectedItem is TimeTreeViewItem)
            {
                if (this.Selection.SubLayer != null && this._treeView.SelectedItem != null)
                {
                    this.StartManipulation.Invoke();
                    this.DeletedLayer(this.Selection.SubLayer);
                    this.EndManipulation.Invoke();
                }
                else if (this.Selection.Layer != null && this._treeView.SelectedItem != null)
                {
                    this.StartManipulation.Invoke();
                    this.RemoveTimeTreeViewItem((TimeTreeViewItem)this._treeView.SelectedItem);
                    this.Selection.Layer = null;
                    this.EndManipulation.Invoke();
                }
            }
            else
            {
                TimeTreeViewItem item = this.GetCurrentSelectedTimeTreeViewItem();
                if (item?.Layer != null)
                {
                    this.StartManipulation.Invoke();
                    this.RemoveTimeTreeViewItem(item);
                    this.EndManipulation.Invoke();
                }
            }
        }

        /// <summary>
        /// Empty tracks are collected first and removed afterwards, since removing while
        /// enumerating the tree's items would break the enumeration. Only top-level items whose
        /// DataContext is a layer with no items count. StartTransaction and CommitTransaction
        /// enclose the removals and are raised only when something is removed.
        /// </summary>
        private void ExecutedDeleteAllEmptyTracks(object sender, ExecutedRoutedEventArgs e)
        {
            List<TimeTreeViewItem> emptyTracksList = new List<TimeTreeViewItem>();

            foreach (object o in this._treeView.Items)
            {
                TimeTreeViewItem item = o as TimeTreeViewItem;
                if (item?.DataContext is TimelineLayer layer)
                {
                    if (layer.Items.Count == 0)
                    {
                        emptyTracksList.Add(item);
                    }
                }
            }

            if (emptyTracksList.Count > 0)
            {
                this.StartTransaction?.Invoke(this, new EventArgs());
                foreach (TimeTreeViewItem timeTreeViewItem in emptyTracksList)
                {
                    this.RemoveTimeTreeViewItem(timeTreeViewItem);
                }

                this.CommitTransaction?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// The group arrives as the command parameter, and nothing happens without a LayoutGroup.
        /// The track is requested above the selected layer.
        /// </summary>
        private void ExecutedCreateTrackForGroup(object sender, ExecutedRoutedEventArgs e)
        {
            TimelineLayer layer = TimelineSelection.Instance.Layer;

            if (e.Parameter is LayoutGroup group)
            {
                this.CreateTrack?.Invoke(layer, true, group);
            }
        }

        private void OnRebuildSubTree(object sender, RoutedEventArgs e)
        {
            if (this._treeView != null)
            {
                this.RebuildTree();
            }
        }

        /// <summary>
        /// Maps a click on a track header to the selection; a click on the header itself clears the
        /// selection first.
        /// </summary>
        private void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            TimeTreeViewItem item = e.OriginalSource as TimeTreeViewItem;
            TimelineLayer layer = item?.Layer;

            if (item != null)
            {
                if (item.IsHeadSelected)
                {
                    this.Selection.Clear();
                }

                // For a sub-track, the loop climbs the logical parents to the first top-level
                // track and makes its layer the selected layer. The sub-layer is replaced, with a
                // selection-change event, only when the current sub-layer is neither this layer
                // nor contained in it; otherwise the selection stays as it is.
                if (item.IsSubTrack)
                {
                    TimelineLayer layerOfSelectedItem = null;
                    while (item.Parent is TimeTreeViewItem parent)
                    {
                        item = parent;
                        if (!item.IsSubTrack)
                        {
                            layerOfSelectedItem = item.Layer;
                            this.Selection.Layer = item.Layer;
                            break;
                        }
                    }

                    if (this.Selection.SubLayer != layer && !layer.Contains(this.Selection.SubLayer))
                    {
                        this.Selection.Clear();
                        this.Selection.SubLayer = layer;
                        this.Selection.Layer = layerOfSelectedItem;

                        this.Selection.RaiseSelectionChanged();
                        return;
                    }
                }
                else if (layer != null && this.Selection.Layer != item.Layer)
                {
                    // A top-level track replaces the selection only when its layer is not already
                    // selected, so a repeated click keeps the selected items.
                    this.Selection.Clear();
                    this.Selection.Layer = item.Layer;
                    this.Selection.RaiseSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Selects an animation chart: the nearest enclosing tree item's layer becomes the
        /// sub-layer, the chart's layer becomes the animation and its selected key becomes the key
        /// frame, replacing any earlier selection.
        /// </summary>
        private void OnAnimationSelection(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is AnimationTrack src)
            {
                this.Selection.Clear();

                DependencyObject d = VisualTreeHelper.GetParent(src);
                while (d != null && !(d is TimeTreeViewItem))
                {
                    d = VisualTreeHelper.GetParent(d);
                }

                if (d is TimeTreeViewItem item)
                {
                    this.Selection.SubLayer = item.Layer;
                }

                this.Selection.Animation = (AnimationLayer)src.Layer;
                this.Selection.KeyFrame = src.SelectedKey;
                this.Selection.RaiseSelectionChanged();
            }
        }

        /// <summary>
        /// A mouse-down on a sub-track clears the selection and announces it.
        /// </summary>
        private void OnSubtrackMouseDown(object sender, RoutedEventArgs e)
        {
            this.Selection.Clear();
            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// Any change in the master track's stop list hands the whole list to every top-level item.
        /// </summary>
        private void OnStopPositionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (object temp in this._treeView.Items)
            {
                ((TimeTreeViewItemBase)temp).SetStopPositions(this._masterTrack.StopPositions);
            }
        }

        /// <summary>
        /// Ticks every 50 ms during a cursor drag and asks TimelineHelper for a scroll step from
        /// the mouse's timeline position and the partition track width. A nonzero step moves
        /// Offset, never below 0, and the cursor is then put back under the mouse at the new
        /// Offset.
        /// </summary>
        private void ScrollTimerTick(object sender, EventArgs e)
        {
            long xDiff = TimelineHelper.GetScrollDelta(this.Offset + (long)Math.Round(Mouse.GetPosition(this._partitionTrack).X * this.TimeUnitsPerPixel), this._partitionTrack.ActualWidth);
            if (xDiff != 0)
            {
                this.Offset = Math.Max(this.Offset + xDiff, 0);
                this.CursorSetPositionFromMouse();
            }
        }

        /// <summary>
        /// With AutoDisableTrackCursor set, any Offset change that did not come from
        /// cursor-following switches TrackCursor off, so the next cursor render does not scroll the
        /// view back. Lengths, cursor and stop canvas are then refreshed and OffsetChangedEvent is
        /// raised.
        /// </summary>
        private void OnOffsetChanged()
        {
            if (this.AutoDisableTrackCursor && this.TrackCursor && !this._scrolling)
            {
                this.TrackCursor = false;
            }

            this.CalculateLengths();
            this.RenderMouseCursorPosition();

            // Same shift and margin of 18 as in RenderStopPositions.
            // Example: Offset 334,000 at 167000 units per pixel gives 2 + 18 = 20 pixels to the
            // left.
            double newOffset = Math.Floor(this.Offset / this.TimeUnitsPerPixel) + 18;
            Canvas.SetLeft(this._masterTrackStopPositionList, -newOffset);

            this.CallOffsetChanged();
        }

        /// <summary>
        /// A change in scroll bar visibility changes the space the tracks can use, so a new render
        /// is requested; OnRender then recomputes the track widths.
        /// </summary>
        private void OnScrollBarVisiblityChanged(object sender, RoutedEventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// A moved effect item is reported as PositionChanged with the item's context and a null
        /// layer, and lengths are recomputed because the item may now end later. A moved animation
        /// key becomes an AnimationKeyEvent carrying the key's layer.
        /// </summary>
        private void OnItemPositionChanged(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TimelineEffectItem item && this.ItemEvent != null)
            {
                this.ItemEvent(new EffectItemChangedEventArgs(
                                   TimelineBaseItem.ItemPostionChangedEvent,
                                   EffectItemChangedAction.PositionChanged,
                                   item.Context,
                                   null,
                                   Modifier.None));

                this.CalculateLengths();
            }
            else if (this.AnimationKeyEvent != null && e.OriginalSource is AnimationKey key)
            {
                this.AnimationKeyEvent(this, new AnimationKeyChangedEventArgs(
                                           AnimationTrack.AnimationChangedEvent,
                                           AnimationKeyChangedAction.PositionChanged,
                                           key,
                                           key.ParentLayer as AnimationLayer));
            }
        }

        private void OnFadeRegionResize(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is FadeRegion region)
            {
                this.FadeRegionResized?.Invoke(region.Context);
            }
        }

        /// <summary>
        /// Solo is exclusive: switching one track to solo turns solo off on every other top-level
        /// track before the change is forwarded.
        /// </summary>
        private void OnTrackModeChanged(object sender, TimeTreeViewItemModeEventArgs e)
        {
            if (e.ModeChange == TrackModeChange.Solo && e.Value)
            {
                foreach (TimeTreeViewItemBase item in this._treeView.Items)
                {
                    if (item.IsSolo && item.Layer != e.Layer)
                    {
                        item.IsSolo = false;
                    }
                }
            }

            this.TrackModeChangedEvent?.Invoke(this, e);
        }

        private void OnTreeViewItemSettingsChanged(object sender, RoutedEventArgs e)
        {
            TimeTreeViewItem item = e.OriginalSource as TimeTreeViewItem;
            this.LayoutSettingsChanged?.Invoke(item?.Layer);
        }

        /// <summary>
        /// Turns item events from tracks into selection changes or outgoing events. The event's
        /// layer may be a nested ItemLayer; climbing ParentLayer finds the first ancestor that is
        /// not one, which becomes the selected layer, while the event's own layer becomes the
        /// sub-layer.
        /// </summary>
        private void OnItemsChanged(object sender, EffectItemChangedEventArgs e)
        {
            List<IItemContent> items = e.Items;
            TimelineLayer layer = e.Layer;

            while (layer is ItemLayer)
            {
                layer = ((ItemLayer)layer).ParentLayer;
            }

            switch (e.Action)
            {
                case EffectItemChangedAction.Select:
                    switch (e.Modifier)
                    {
                        // A plain click replaces the selection with the clicked items.
                        case Modifier.None:
                            {
                                this.Selection.Clear();
                                this.Selection.AddItems(items);
                                this.Selection.Layer = layer;
                                this.Selection.SubLayer = e.Layer;
                                break;
                            }

                        // Shift-click on one item selects the run between the last selected item
                        // and the clicked one; each item passed is added, or removed when AddItem
                        // returns false. The first loop walks back while items start after the
                        // anchor, the second walks forward while they start before it. Example:
                        // starts 0, 100, 200 and 300, anchor 100 and a click at 300 add 300 and
                        // 200, stopping at 100.
                        case Modifier.Shift:
                            {
                                if (items.Count == 1)
                                {
                                    IItemContent current = items.First();
                                    if (e.Layer != this.Selection.SubLayer)
                                    {
                                        // at this point there should not be any item in the selection except of the new item
                                        this.Selection.Clear();
                                        this.Selection.Layer = layer;
                                        this.Selection.SubLayer = e.Layer;
                                    }

                                    // With no last selected item the anchor is 0, so only the
                                    // first loop runs, walking back from the clicked item to the
                                    // first item that starts at 0.
                                    long lastSelectedSelectedItemStart = 0;

                                    if (this.Selection.LastSelectedItem != null)
                                    {
                                        lastSelectedSelectedItemStart = this.Selection.LastSelectedItem.Start;
                                    }

                                    while (current != null && lastSelectedSelectedItemStart < current.Start)
                                    {
                                        if (!this.Selection.AddItem(current))
                                        {
                                            this.Selection.RemoveItem(current);
                                        }

                                        current = current.PrevItem;
                                    }

                                    while (current != null && lastSelectedSelectedItemStart > current.Start)
                                    {
                                        if (!this.Selection.AddItem(current))
                                        {
                                            this.Selection.RemoveItem(current);
                                        }

                                        current = current.NextItem;
                                    }
                                }

                                break;
                            }

                        // Ctrl-click toggles one item and keeps the rest of the selection.
                        case Modifier.Ctrl:
                            {
                                if (items.Count == 1)
                                {
                                    if (!this.Selection.AddItem(items[0]))
                                    {
                                        this.Selection.RemoveItem(items[0]);
                                    }
                                }

                                this.Selection.Layer = layer;
                                this.Selection.SubLayer = e.Layer;
                                break;
                            }
                    }

                    this.Selection.RaiseSelectionChanged();
                    break;

                // New items become the whole selection, with both layer fields set to the event's
                // layer rather than the climbed one. Lengths are recomputed when any new item
                // already sits on a layer.
                case EffectItemChangedAction.Add:
                    this.Selection.Clear();
                    this.Selection.Layer = e.Layer;
                    this.Selection.SubLayer = e.Layer;
                    this.Selection.AddItems(items);

                    this.Selection.RaiseSelectionChanged();

                    foreach (IItemContent itemContent in items)
                    {
                        if (itemContent?.EffectItem?.ParentLayer != null)
                        {
                            this.CalculateLengths();
                            break;
                        }
                    }

                    break;

                // A changed key frame value goes out as an animation event; without a key the
                // event is forwarded like any other item event.
                case EffectItemChangedAction.KeyChanged:
                    AnimationKey key = e.Keyframe?.Key;
                    if (key != null && this.AnimationKeyEvent != null)
                    {
                        this.AnimationKeyEvent(this, new AnimationKeyChangedEventArgs(
                                                   AnimationTrack.AnimationChangedEvent,
                                                   AnimationKeyChangedAction.ValueChanged,
                                                   key,
                                                   key.ParentLayer as AnimationLayer));

                        break;
                    }

                    this.ForwardItemEvent(e);
                    break;

                // A deleted key frame comes in the key frame form (no item list) and is handed on
                // as an animation event.
                case EffectItemChangedAction.Deleted when e.Keyframe != null:
                    this.AnimationKeyEvent(this, new AnimationKeyChangedEventArgs(
                                               AnimationTrack.AnimationChangedEvent,
                                               AnimationKeyChangedAction.RemoveKey,
                                               e.Keyframe.Key,
                                               e.Layer as AnimationLayer));
                    break;

                // Every other action, including deletions without a key frame, goes through
                // ForwardItemEvent.
                default:
                    this.ForwardItemEvent(e);
                    break;
            }
        }

        /// <summary>
        /// Recomputes lengths once if any affected item is attached to a layer, then passes the
        /// event on through ItemEvent. e.Items must not be null here.
        /// </summary>
        private void ForwardItemEvent(EffectItemChangedEventArgs e)
        {
            foreach (IItemContent itemContent in e.Items)
            {
                if (itemContent?.EffectItem?.ParentLayer != null)
                {
                    this.CalculateLengths();
                    break;
                }
            }

            this.ItemEvent?.Invoke(e);
        }

        /// <summary>
        /// Handled is reset so the routed event keeps bubbling after being forwarded;
        /// OnAnimationChanged does the same.
        /// </summary>
        private void OnItemDraged(object sender, TimelineDragDropEventArgs e)
        {
            e.Handled = false;
            this.DragDropEvent?.Invoke(e);
        }

        private void OnAnimationChanged(object sender, AnimationKeyChangedEventArgs e)
        {
            e.Handled = false;
            this.AnimationKeyEvent?.Invoke(this, e);
        }

        private void OnManipulationRollBack(object sender, RoutedEventArgs e)
        {
            this.RollBackManipulation?.Invoke();
        }

        private void OnManipulationFinished(object sender, RoutedEventArgs e)
        {
            this.EndManipulation?.Invoke();
        }

        private void OnManipulationStarted(object sender, RoutedEventArgs e)
        {
            this.StartManipulation?.Invoke();
        }

        /// <summary>
        /// UpdateCreateTrackForGroup is raised first so its handlers can refresh
        /// CreateTrackForGroupMenuItems before the submenu is rebuilt from it. Menu entries are
        /// matched by Name against names kept in settings, and the interpolation entry is enabled
        /// only while an animation is selected.
        /// </summary>
        private void ContextMenuOnOpened(object sender, RoutedEventArgs e)
        {
            this.UpdateCreateTrackForGroup?.Invoke(this, new EventArgs());

            foreach (object item in ((ContextMenu)sender).Items)
            {
                MenuItem i = item as MenuItem;
                if (i?.Name != null)
                {
                    Console.WriteLine(i.Name);
                }

                if (i != null)
                {
                    if (i.Name == Settings.Default.CreateTrackForGroupMenuItem)
                    {
                        i.Items.Clear();
                        foreach (MenuItem g in this.CreateTrackForGroupMenuItems)
                        {
                            i.Items.Add(g);
                        }
                    }
                    else if (i.Name == Settings.Default.ChangeInterpolationMenuItem)
                    {
                        i.IsEnabled = this.Selection.Animation != null;
                    }
                }
            }
        }

        /// <summary>
        /// Mute and solo act on the top-level item of the selected layer; the item's CanSetMute and
        /// CanSetSolo decide whether the command is enabled.
        /// </summary>
        private void CanMuteTrackCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TimeTreeViewItem item = this.GetCurrentSelectedTimeTreeViewItem();
            if (item != null && item.CanSetMute)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void MuteTrackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TimeTreeViewItem item = this.GetCurrentSelectedTimeTreeViewItem();

            if (item != null)
            {
                item.IsMuted = !item.IsMuted;
            }
        }

        private void ToggleSoloTrackCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TimeTreeViewItem item = this.GetCurrentSelectedTimeTreeViewItem();
            if (item != null && item.CanSetSolo)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ToggleSoloTrackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TimeTreeViewItem item = this.GetCurrentSelectedTimeTreeViewItem();
            if (item != null)
            {
                item.IsSolo = !item.IsSolo;
            }
        }

        /// <summary>
        /// Returns the first top-level tree item whose layer is the selection singleton's layer.
        /// Returns null when no layer is selected or no top-level item holds it, so sub-layers are
        /// never found.
        /// </summary>
        private TimeTreeViewItem GetCurrentSelectedTimeTreeViewItem()
        {
            TimelineLayer currentLayer = TimelineSelection.Instance.Layer;
            if (currentLayer == null)
            {
                return null;
            }

            TimeTreeViewItem item = null;
            foreach (object item1 in this._treeView.Items)
            {
                TimeTreeViewItem item2 = item1 as TimeTreeViewItem;
                if (item2 != null && item2.Layer == currentLayer)
                {
                    item = item2;
                    break;
                }
            }

            return item;
        }

        private void CanExecuteDeleteEffect(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Selection.LastSelectedItem != null;
        }

        private void CanExecuteDeleteKeyframing(object sender, CanExecuteRoutedEventArgs e)
        {
            AnimationLayer animationLayer = this.Selection.Animation;
            e.CanExecute = animationLayer != null;
        }

        private void CanExecuteCreateTemplate(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is TimelineEffectItem;
        }

        // The master track's calls on its timeline: sections and stops it adds, removes or drags.
        // A manipulation of the master track starts with HandleAffectingItem and ends with
        // HandleSectionChanged; the sections whose length changed in between, and the selected
        // marker when it moved, are reported then.
        internal void HandleAffectingItem()
        {
            // Snapshots every section's length. The loop needs sections indexed from 0 without
            // gaps, with GetSection returning null past the last one.
            this._sectionLengthsAtStart = new Dictionary<Section, long>();
            for (int i = 0; this._masterTrack.GetSection(i) != null; i++)
            {
                Section section = this._masterTrack.GetSection(i);
                this._sectionLengthsAtStart[section] = section.Length;
            }

            this._markerAtStart = this.Selection.Marker;
            // With no selected marker the position defaults to 0 and is never compared.
            this._markerPositionAtStart = this._markerAtStart?.Position ?? 0L;
            this.RaiseStartManipulation();
        }

        internal void HandleAddItem(ExclusiveStopPosition stopPosition)
        {
            this.CreateSection(stopPosition);
        }

        internal void HandleRemoveItem(ExclusiveStopPosition stopPosition)
        {
            this.DeleteSection(stopPosition);
        }

        internal void HandleRemoveItem(Section section)
        {
            this.SectionDeleted(section);
        }

        /// <summary>
        /// Reports the length change at once and moves the recorded baseline to the new length, so
        /// HandleSectionChanged does not report the same change again.
        /// </summary>
        internal void ManageAndUpdateStops(Section section)
        {
            this.SectionLengthChanged(section);
            if (this._sectionLengthsAtStart != null)
            {
                this._sectionLengthsAtStart[section] = section.Length;
            }
        }

        /// <summary>
        /// Redraws the stop canvas and resizes the tracks without waiting for a render pass.
        /// </summary>
        internal void RefreshTracks()
        {
            this.RenderStopPositions();
            this.RenderTracks();
        }

        /// <summary>
        /// Redraws and recomputes first. Only if HandleAffectingItem ran does it then report each
        /// section whose length differs from its snapshot and a selected marker that moved, clear
        /// the snapshot and raise EndManipulation. Sections added during the manipulation have no
        /// snapshot and are not reported. Example: a section recorded at 500 that is now 700 raises
        /// SegmentLengthChangedEvent with 700.
        /// </summary>
        internal void HandleSectionChanged()
        {
            this.RenderStopPositions();
            this.CalculateLengths();
            if (this._sectionLengthsAtStart == null)
            {
                return;
            }

            for (int i = 0; this._masterTrack.GetSection(i) != null; i++)
            {
                Section section = this._masterTrack.GetSection(i);
                if (this._sectionLengthsAtStart.TryGetValue(section, out long length) && length != section.Length)
                {
                    this.SectionLengthChanged(section);
                }
            }

            if (this._markerAtStart != null && this._markerAtStart.Position != this._markerPositionAtStart)
            {
                this.OnMarkerPositionChanged(this._markerAtStart);
            }

            this._sectionLengthsAtStart = null;
            this._markerAtStart = null;
            this.RaiseEndManipulation();
        }

        /// <summary>
        /// A finished drag selects the dragged marker, or section in the overload below, as the
        /// only selected element.
        /// </summary>
        internal void HandleStopDragEnded(ExclusiveStopPosition marker)
        {
            this.SelectMarker(marker);
        }

        internal void HandleStopDragEnded(Section section)
        {
            this.SelectMarker(section);
        }

        /// <summary>
        /// Stops snap to the same positions as items, cursor included.
        /// </summary>
        internal List<long> GetStopPositions(bool removeDuplicates)
        {
            return this.GetMagneticPositions(removeDuplicates);
        }

        /// <summary>
        /// A stop dragged to a position asks listeners to create a new section there.
        /// </summary>
        internal void HandleStopDrag(long position)
        {
            this.CreateNewSection(position);
        }

        /// <summary>
        /// During the drag only the stop canvas is redrawn.
        /// </summary>
        internal void HandleStopDrag(long position, long length)
        {
            this.RenderStopPositions();
        }
    }
}

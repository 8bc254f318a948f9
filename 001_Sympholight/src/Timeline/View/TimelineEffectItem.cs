using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Sympholight.Timeline.ViewModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.Docking;
using System.Windows.Documents;
using System.Windows.Input;
using EffectsTimelineBase = Sympholight.Timeline.View.TimelineTrack;
using FitPreviewItemAdorner = Sympholight.Timeline.View.RangeAdorner;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// Represents a visual item that is rendered in a <see cref="TimelineControl"/> and represents an 
    /// <see cref="IItemContent"/>.
    /// </summary>
    [TemplatePart(Name = "PART_LeftSide", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_RightSide", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_Text", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_Client", Type = typeof(Grid))]
    public partial class TimelineEffectItem : TimelineConnectedItem, ITimelineLayeredItem
    {
        /// <summary>
        /// Routed event that is fired, when the item is being resized on the left.
        /// </summary>
        internal static readonly RoutedEvent StartManipulationResizeLeftEvent = 
            EventManager.RegisterRoutedEvent(
                "StartManipulationResizeLeft", 
                RoutingStrategy.Direct, 
                typeof(RoutedEventHandler), 
                typeof(TimelineEffectItem));
        /// <summary>
        /// Routed event that is fired, when the item is being resized on the right.
        /// </summary>
        internal static readonly RoutedEvent StartManipulationResizeRightEvent = 
            EventManager.RegisterRoutedEvent(
                "StartManipulationResizeRight", 
                RoutingStrategy.Direct,
                typeof(RoutedEventHandler), 
                typeof(TimelineEffectItem));
        /// <summary>
        /// Routed event that is fired, when the item is being moved.
        /// </summary>
        internal static readonly RoutedEvent ItemMovedEvent =
            EventManager.RegisterRoutedEvent(
                "ItemMoved", 
                RoutingStrategy.Direct,
                typeof(RoutedEventHandler), 
                typeof(TimelineEffectItem));
        /// <summary>
        /// Identifies the <see cref="MaximalSize"/> dependency property.
        /// </summary>
        /// <see cref="MaximalSize"/>
        public static readonly DependencyProperty MaximalSizeProperty;

        /// <summary>
        /// Identifies the <see cref="Resizable"/> dependency property.
        /// </summary>
        /// <see cref="Resizable"/>
        public static readonly DependencyProperty ResizableProperty;

        /// <summary>
        /// Identifies the <see cref="ItemState"/> dependency property.
        /// </summary>
        /// <see cref="ItemState"/>
        public static readonly DependencyProperty StateProperty;
        
        /// <summary>
        /// Identifies the <see cref="VisualContent"/> dependency property.
        /// </summary>
        /// <see cref="VisualContent"/>
        public static readonly DependencyProperty VisualContentProperty;

        /// <summary>
        /// Kept ordered with animation layers first; InsertLayer and RemoveLayer renumber each
        /// layer's Index to its list position after every change.
        /// </summary>
        private readonly List<ItemLayer> _layers = new List<ItemLayer>();

        private string _caption;
        private Canvas _contentCanvas;
        private TextBlock _textBlock;
        private TimelineEffectItem _anchorParent;
        /// <summary>
        /// Set only by FixBothAnchors and never cleared in the shown code, so CanLooseAnchors stays
        /// false once both anchors are fixed.
        /// </summary>
        private bool _anchorsFixed;

        private Rectangle _leftSide;
        private Rectangle _rightSide;

        private Grid _client;
        private FadeInRegion _fadeIn;
        private FadeOutRegion _fadeOut;        
        private bool _isAnchoredLeft;
        private bool _isAnchoredRight;
        private readonly IItemContent _context;
        /// <summary>
        /// Time units, not pixels: SetClipPosition divides by TimeUnitsPerPixel to place the drop
        /// point under the cursor.
        /// </summary>
        private long _mouseOffsetX;
        private long _dockOffset;

        /// <summary>
        /// Initializes the <see cref="TimelineEffectItem"/> class.
        /// </summary>
        static TimelineEffectItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineEffectItem),
                new FrameworkPropertyMetadata(typeof(TimelineEffectItem)));
            // Changing Resizable refreshes the side handles, since their fill and hit testing
            // depend on it.
            ResizableProperty = DependencyProperty.Register(
                "Resizable",
                typeof(bool),
                typeof(TimelineEffectItem),
                new PropertyMetadata(false, HandleResizableChanged));
            MaximalSizeProperty = DependencyProperty.Register(
                "MaximalSize",
                typeof(long),
                typeof(TimelineEffectItem),
                new PropertyMetadata(0L));
            // Entering or leaving Active changes the Z order of the item and its layers, see
            // HandleStateChanged.
            StateProperty = DependencyProperty.Register(
                "ItemState",
                typeof(TimelineItemState),
                typeof(TimelineEffectItem),
                new PropertyMetadata(TimelineItemState.Inactive, HandleStateChanged));
            VisualContentProperty = DependencyProperty.Register(
                "VisualContent",
                typeof(ThumbnailPresenterGui),
                typeof(TimelineEffectItem));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineEffectItem" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="start">The start.</param>
        /// <param name="length">The length.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="sourceLength">Length of the source.</param>
        public TimelineEffectItem(IItemContent context, long start, long length, long offset, long sourceLength)
        {
            Start = start;
            Length = length;
            Offset = offset;
            SourceLength = sourceLength;
            _context = context;
            // Gives the content a back reference to this item, so one content instance must not be
            // shared by two items.
            context.EffectItem = this;
            // Grabs the item at its middle by default; for a length of 400 the offset is 200 time
            // units.
            MouseOffsetX = length / 2;
        }
        
        /// <summary>
        /// Gets or sets the maximal size of this item.
        /// </summary>
        /// <value>
        /// The maximal size of this item.
        /// </value>
        public long MaximalSize
        {
            get { return (long)GetValue(MaximalSizeProperty); }
            set { SetValue(MaximalSizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this item is resizeable.
        /// </summary>
        /// <value>
        /// <c>true</c> if resizeable; otherwise, <c>false</c>.
        /// </value>
        public bool Resizable
        {
            get { return (bool)GetValue(ResizableProperty); }
            set { SetValue(ResizableProperty, value); }
        }
        /// <summary>
        /// Gets or sets the state of this item.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public TimelineItemState ItemState
        {
            get { return (TimelineItemState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
        /// <summary>
        /// Gets or sets the visuals of the item represented.
        /// </summary>
        /// <value>
        /// The visuals.
        /// </value>
        public ThumbnailPresenterGui VisualContent
        {
            get { return (ThumbnailPresenterGui)GetValue(VisualContentProperty); }
            set { SetValue(VisualContentProperty, value); }
        }
        /// <summary>
        /// Gets or sets the caption displayed on this item.
        /// </summary>
        /// <value>
        /// The caption.
        /// </value>
        public String Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    UpdateCaption();
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether this item is anchored at the left side.
        /// </summary>
        /// <value>
        /// <c>true</c> if the item is anchord on the left side; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnchoredLeft
        {
            get { return _isAnchoredLeft; }
            private set { _isAnchoredLeft = value; }
        }
        /// <summary>
        /// Gets a value indicating whether this item is anchored at the right side.
        /// </summary>
        /// <value>
        /// <c>true</c> if the item is anchored on the right side; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnchoredRight
        {
            get { return _isAnchoredRight; }
            private set { _isAnchoredRight = value; }
        }
        /// <summary>
        /// Gets a value indicating whether one can loose the anchors.
        /// </summary>
        /// <value>
        /// <c>true</c> if one can loose the anchors; otherwise, <c>false</c>.
        /// </value>
        public bool CanLooseAnchors
        {
            get { return _anchorsFixed == false; }
        }
        /// <summary>
        /// Gets the context that is represented by this item.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public IItemContent Context
        {
            get { return _context; }
        }
        /// <summary>
        /// Gets the center of this item.
        /// </summary>
        /// <value>
        /// The center.
        /// </value>
        public double Center
        {
            // Half the height in pixels, used to centre the item vertically on the cursor while
            // dragging.
            get { return (double)Height / 2.0; }
        }
        /// <summary>
        /// Gets the minimal size of this item.
        /// </summary>
        /// <value>
        /// The minimal size.
        /// </value>
        public long MinimalSize {
            // Never below the timeline's minimum effect length at the current zoom (MinEffectLength).
            get { return Math.Max(Context.MinimumSize, (long)Math.Ceiling(MinEffectLength)); }
        }

        /// <summary>
        /// Gets a value indicating whether this item contains layers.
        /// </summary>
        internal bool IsLayered
        {
            get { return _layers.Count > 0; }
        }

        /// <summary>
        /// Gets or sets the horizontal offset of the mouse within the item, in time units.
        /// </summary>
        internal long MouseOffsetX
        {
            get { return _mouseOffsetX; }
            set { _mouseOffsetX = value; }
        }

        /// <summary>
        /// Gets or sets the dock offset of this item.
        /// </summary>
        internal long DockOffset
        {
            get { return _dockOffset; }
            set { _dockOffset = value; }
        }

        /// <summary>
        /// Gets the length of the enabled fade in, or 0 if there is none.
        /// </summary>
        internal long FadeInLength
        {
            get
            {
                if (_fadeIn == null || !_fadeIn.IsRegionEnabled)
                {
                    return 0;
                }
                return _fadeIn.Length;
            }
        }

        /// <summary>
        /// Gets the length of the enabled fade out, or 0 if there is none.
        /// </summary>
        internal long FadeOutLength
        {
            get
            {
                if (_fadeOut == null || !_fadeOut.IsRegionEnabled)
                {
                    return 0;
                }
                return _fadeOut.Length;
            }
        }

        /// <summary>
        /// Called when the <see cref="Length"/> changed.
        /// </summary>
        protected override void OnLengthChanged()
        {
            base.OnLengthChanged();
            // Anchored children subscribe here through ChangeStart, so a length change is pushed
            // on to them right away.
            if (EndChange != null)
                EndChange(this);
        }

        /// <summary>
        /// Occurs when the <see cref="Length"/> changed.
        /// </summary>
        internal event Action<TimelineBaseItem> EndChange;

        /// <summary>
        /// Deletes this item and its subitems.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the item was successfully deleted, <c>false</c> otherwise.
        /// </returns>
        public override bool Delete()
        {
            // Layers are cleared before the deleted notification so subscribers no longer see
            // nested items.
            base.Delete();
            ClearLayers();
            // An item without a parent layer is not in a track; there is nothing to detach, so
            // false is returned.
            if (ParentLayer != null)
            {
                RaiseEvent(new EffectItemChangedEventArgs(EffectsTimelineBase.EffectItemChangedEvent, EffectItemChangedAction.Deleted, this.Context, ParentLayer, Modifier.None));
                ParentLayer.RemoveItem(this);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Determines whether the specified position is at this item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>
        ///   <c>true</c> if the specified position is at this item; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAt(long position)
        {
            // Half-open range: Start is inside the item and Start + Length belongs to the next
            // item.
            return position >= Start && position < Start + Length;
        }
        /// <summary>
        /// Determines whether the specified position is near to this item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>
        ///   <c>true</c> if the specified position is near this item; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNear(long position)
        {
            // Widens the hit range by MousePrecision pixels in time units; with precision 4 and 25
            // units per pixel, 100 units on each side count as near.
            double unusable = MousePrecision * TimeUnitsPerPixel;
            return position + unusable >= this.Start && position - unusable < Start + Length;
        }

        /// <summary>
        /// Anchors this item at its left side.
        /// </summary>
        public void AnchorLeft()
        {
            // A left anchor pins the item to position 0 of its parent layer.
            Start = 0;
            IsAnchoredLeft = true;
            UpdateSides();
        }
        /// <summary>
        /// Loses all anchors. This resets the <see cref="CanLooseAnchors"/> property to true.
        /// </summary>
        public void LoseAnchors()
        {
            IsAnchoredLeft = false;
            IsAnchoredRight = false;
            Moveable = true;
            if (_anchorParent != null)
            {
                // Unsubscribing stops the former parent's length changes from moving this item.
                _anchorParent.EndChange -= ChangeStart;
                _anchorParent = null;
            }
            UpdateSides();
        }
        
        /// <summary>
        /// Anchors this item at its right side.
        /// </summary>
        /// <param name="parentItem">The item at the right side.</param>
        public void AnchorRight(TimelineEffectItem parentItem)
        {
            IsAnchoredRight = true;
            Moveable = true;
            _anchorParent = parentItem;
            // From now on ChangeStart keeps this item's end aligned with the parent's length.
            _anchorParent.EndChange += ChangeStart;
            UpdateSides();
        }
        /// <summary>
        /// Afixes this item with both anchors.
        /// </summary>
        /// <param name="parentItem">The parent item.</param>
        public void FixBothAnchors(TimelineEffectItem parentItem)
        {
            Start = 0;
            Moveable = true;
            IsAnchoredLeft = true;
            IsAnchoredRight = true;
            // Makes CanLooseAnchors false; LoseAnchors still clears the anchor flags.
            _anchorsFixed = true;
            _anchorParent = parentItem;
            _anchorParent.EndChange += ChangeStart;
            UpdateSides();
        }
        
        
		/// <summary>
		/// Sets the state of this item to inactive.
		/// </summary>
		public void SetInactiv()
		{
			ItemState = TimelineItemState.Inactive;
			DockOffset = 0;
			// A negative offset means the grab point fell outside the item; it returns to the
			// centre.
			if (MouseOffsetX < 0)
				MouseOffsetX = (long)(0.5 * Length);
			RemovePreview();
			AdjustModelLength();
		}
		/// <summary>
		/// Sets the clip position.
		/// </summary>
		/// <param name="e">The new position.</param>
		public void SetClipPosition(DragEventArgs e)
		{
			if (_contentCanvas == null)
			{
				FindContentCanvas();
				// With no content canvas in the visual tree, the item is placed at the origin and
				// not beside the cursor.
				if(_contentCanvas == null)
				{
					Canvas.SetLeft(this, 0.0);
					Canvas.SetTop(this, 0.0);
					return;
				}
			}
			Point position = e.GetPosition(_contentCanvas);
			// Moves the left edge by the grab offset in pixels so the item keeps its place
			// relative to the cursor.
			Canvas.SetLeft(this, position.X - (MouseOffsetX / TimeUnitsPerPixel));
			Canvas.SetTop(this, position.Y - Center);
		}

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal
        /// processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means
        /// the method is called just before a UI element displays in an application. For more
        /// information, see Remarks.
        /// Calls the superclass and subscribes to the events.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
			_leftSide = (Rectangle)GetTemplateChild("PART_LeftSide");
			_rightSide = (Rectangle)GetTemplateChild("PART_RightSide");
            _textBlock = (TextBlock)GetTemplateChild("PART_Text");
            _client = (Grid)GetTemplateChild("PART_Client");
            UpdateCaption();
            // Fade regions set before the template existed were never added to the client grid;
            // they are added here.
            AddFadeRegions();
            AttachSideHandlers(_leftSide);
            AttachSideHandlers(_rightSide);
            // The side parts exist only now, so earlier anchor or Resizable changes are applied
            // here.
            UpdateSides();
            FindContentCanvas();
        }
        /// <summary>
        /// Moves this item in addition to all other connected items.
        /// </summary>
        /// <param name="dist">
        /// How many units this item and all other connected items get moved.
        /// </param>
        /// <param name="trackEnd">
        /// The end of the track that contains this item.
        /// This defines the last possible end position of the selection.
        /// </param>
        /// <returns>
        /// The actual time distance by which this item and items connected to it were moved.
        /// </returns>
        public override long MoveItemBy(long dist, long trackEnd)
        {
            var actualDist = base.MoveItemBy(dist, trackEnd);
            // ItemMoved is raised only when the item really moved; a move clamped to zero raises
            // nothing.
            if (actualDist != 0)
                RaiseEvent(new RoutedEventArgs(ItemMovedEvent, this));
            return actualDist;
        }

        /// <summary>
        /// Returns the track layer with the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// /// <returns>
        /// Returns null if the index does not exist.
        /// </returns>
        public ItemLayer GetLayer(int index)
        {
            // Only indexes past the end return null; a negative index throws from the list.
            if (_layers.Count > index)
                return _layers[index];
            return null;
        }

        /// <summary>
        /// Returns the number of layers that should be visible in the timeline.
        /// This is equivalent to the number of layers of this item
        /// for this class. But more special item types may need to show more
        /// layers than they contain.
        /// </summary>
        /// <param name="level">The recursive call depth, starting at 0.</param>
        /// <returns>The number of required layers.</returns>
        public int GetRequiredLayers(int level = 0)
        {
            return _layers.Count;
        }
        /// <summary>
        /// Adds the new layer.
        /// The layer will appear on top. To go beneath, use <see cref="TimelineEffectItem.InsertLayer"/>.
        /// </summary>
        /// <param name="content">The content that represents the layer.</param>
        /// <param name="allowDropBetween">
        /// Indiciates whether the user can drag and drop effects from the top to the new layer.
        /// </param>
        public ItemLayer AddNewLayer(ILayerContent content, bool allowDropBetween)
        {
            // Appending passes the current count, so the new layer gets the next index, on top.
            var layer = AddNewLayer(content, _layers.Count);
            layer.AllowDropBetween = allowDropBetween;
            return layer;
        }
        /// <summary>
        /// Adds the new layer.
        /// The layer will be inserted at the specified index.
        /// To go on top, directly use <see cref="TimelineEffectItem.AddNewLayer"/>.
        /// </summary>
        /// <param name="content">The content that represents the layer.</param>
        /// <param name="nr">The index of the layer.</param>
		public ItemLayer AddNewLayer(ILayerContent content, int nr)
        {
			// The layer is always appended; nr only sets the layer's own number, not its place in
			// the list.
			ItemLayer layer = new ItemLayer(content, 0.0, this, this.ParentLayer, nr);
            _layers.Add(layer);
            return layer;
        }
        /// <summary>
        /// Insert the layer at the given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="layer">The layer to be inserted.</param>
        public void InsertLayer(int index, ItemLayer layer)
        {
            _layers.Insert(index, layer);

            // Renumbers all layers so each Index matches its position after the insert.
            for (int l = 0; l < _layers.Count; ++l)
                _layers[l].Index = l;

        }

        /// <summary>
        /// Adds an animation track.
        /// </summary>
        /// <param name="name">The name of the animation track.</param>
        /// <param name="content">The animation layer content.</param>
        public AnimationLayer AddAnimationTrack(string name, ILayerContent content)
        {
            // Height 0 is used when the item is not yet in a parent layer.
            double parentHeight = 0;
            if (ParentLayer != null)
            {
                parentHeight = ParentLayer.TrackHeight;
            }
            var anim = new AnimationLayer(name, content, parentHeight, this, 0);
            InsertAnimationLayer(anim);
            return anim;
        }
        /// <summary>
        /// Removes the layers from this item.
        /// </summary>
        public void RemoveLayers()
        {
            ClearLayers();
            // Layers pop their own nested layers before the list is emptied.
            _layers.Clear();
        }
        /// <summary>
        /// Clears the layers of this item.
        /// </summary>
        public void ClearLayers()
        {
            foreach (var layer in _layers)
            {
                layer.PopLayers();
            }
        }
        /// <summary>
        /// Adds a fit preview.
        /// </summary>
        /// <param name="rangeStart">The range start.</param>
        /// <param name="rangeLength">Length of the range.</param>
        public void AddFitPreview(double rangeStart, double rangeLength)
        {
            double tupp = TimeUnitsPerPixel;
            double x = (rangeStart - Start) / tupp;
            double width = rangeLength / tupp;
            DependencyObject parent = LogicalTreeHelper.GetParent(this);
            // No preview while the item sits directly on the content canvas, which is the case
            // while it is dragged.
            if (parent != null && (Canvas)parent == _contentCanvas)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            Adorner[] adorners = layer.GetAdorners(this);
            if (adorners != null)
            {
                // An earlier fit preview is removed so only one is shown at a time.
                foreach (Adorner ad in adorners)
                    if (ad is FitPreviewItemAdorner)
                        layer.Remove(ad);
            }
            layer.Add(new FitPreviewItemAdorner(this, x, width));
        }
        /// <summary>
        /// Adds a push preview, to show the space that will be necessary to move track items.
        /// </summary>
        /// <param name="l">The length.</param>
        /// <param name="itemSet">The set of items in the new layer.</param>
        public void AddPushPreview(double l, List<double> itemSet)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(this);
            if (parent != null && (Canvas)parent == _contentCanvas)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
			Adorner[] adorners = layer.GetAdorners(this);
			if (adorners != null)
			{
				foreach (Adorner ad in adorners)
				{
					if(ad is ReplacePreviewItemAdorner)
						layer.Remove(ad);
				}
			}
            double tupp = TimeUnitsPerPixel;
            // Changes the caller's list in place, from time units to pixels.
            for (int l2 = 0; l2 < itemSet.Count; l2++)
                itemSet[l2] = itemSet[l2] / tupp;
            layer.Add(new ReplacePreviewItemAdorner(this, (l) / tupp, itemSet));
        }
        /// <summary>
        /// Adds the replace preview.
        /// </summary>
        /// <param name="replaceItem">The effect item to be replaced.</param>
        public void AddReplacePreview(TimelineEffectItem replaceItem){
			double tupp = TimeUnitsPerPixel;
            // Offset and width in pixels relative to this item's left edge; a replaced item
            // starting 200 units later at 50 units per pixel starts 4 pixels in.
            double x = (replaceItem.Start - Start) / tupp;
            double width = replaceItem.Length / tupp;
            DependencyObject parent = LogicalTreeHelper.GetParent(this);
            if (parent != null && (Canvas)parent == _contentCanvas)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            Adorner[] adorners = layer.GetAdorners(this);
            if (adorners != null)
            {
                foreach (Adorner ad in adorners)
                    if (ad is FitPreviewItemAdorner)
                        layer.Remove(ad);
            }
            layer.Add(new FitPreviewItemAdorner(this, x, width));
		}
        /// <summary>
        /// Removes the preview.
        /// </summary>
        public void RemovePreview()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            // Without an adorner layer there is nothing to remove.
            Adorner[] adorners = layer?.GetAdorners(this);
            if (adorners == null)
                return;
            foreach (Adorner ad in adorners)
            {
                if (ad is FitPreviewItemAdorner || ad is ReplacePreviewItemAdorner)
                    layer.Remove(ad);
            }
        }
        /// <summary>
        /// Sets the fade in of this item to the specified fade in.
        /// </summary>
        /// <param name="fadein">The new fade in.</param>
        public void SetFadeIn(FadeInRegion fadein)
        {
            // The old region is taken out first so the grid never holds two fade-in regions.
            if (_client != null && _fadeIn != null)
            {
                _client.Children.Remove(_fadeIn);
            }
            _fadeIn = fadein;
			_fadeIn.TimeUnitsPerPixel = TimeUnitsPerPixel;
            _fadeIn.ParentItem = this;
            // Without a template only the field is set; AddFadeRegions adds the region once the
            // template applies.
            if (_client != null)
            {
                _client.Children.Add(_fadeIn);
                _fadeIn.UpdatePostion();
            }
		}
        /// <summary>
        /// Sets the fade out of this item to the specified fade out.
        /// </summary>
        /// <param name="fadeOut">The new fade out.</param>
        public void SetFadeOut(FadeOutRegion fadeOut)
        {
            if (_client != null && _fadeOut != null)
            {
                _client.Children.Remove(_fadeOut);
            }
            _fadeOut = fadeOut;
			_fadeOut.TimeUnitsPerPixel = TimeUnitsPerPixel;
            _fadeOut.ParentItem = this;
            if (_client != null)
            {
                _client.Children.Add(_fadeOut);
                _fadeOut.UpdatePostion();
            }
		}
		
		/// <summary>
		/// Updates the position of the item based on <see cref="TimelineBaseItem.Start"/> and
		/// <see cref="TimelineBaseItem.TimeUnitsPerPixel"/>.
		/// </summary>
        protected override void UpdateStart()
        {
            base.UpdateStart();
            // A left anchored item keeps Start 0, so its model length is left alone here.
            if (!IsAnchoredLeft)
            {
				AdjustModelLength();
            }
        }

        /// <summary>
        /// Called when the scale changed.
        /// </summary>
        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();

            if (_fadeIn != null)
            {
                // Fade regions keep their own scale, so it is copied on every zoom change.
                _fadeIn.TimeUnitsPerPixel = TimeUnitsPerPixel;
            }
            if (_fadeOut != null)
            {
                _fadeOut.TimeUnitsPerPixel = TimeUnitsPerPixel;
            }
        }
        /// <summary>
        /// Called when the mouse entered this item.
        /// </summary>
        /// <param name="e">Mouse event args</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (ItemState != TimelineItemState.Active)
            {
                ItemState = TimelineItemState.Active;
            }
        }
        /// <summary>
        /// Called when the mouse left this item.
        /// </summary>
        /// <param name="e">Mouse event args.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (ItemState != TimelineItemState.Selected)
            {
                // Leaving always sets Selected, whatever the state was before.
                ItemState = TimelineItemState.Selected;
            }
            RemoveExpandHandles();
        }
        /// <summary>
        /// Called when the mouse moved inside of this item.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            // A 12 pixel zone at each edge shows the fade expand handle; the middle of the item
            // hides both handles.
            if (p.X < 12)
            {
                _fadeIn?.AddExpandHandle();
                return;
            }
            if (p.X > Width - 12)
            {
                _fadeOut?.AddExpandHandle();
                return;
            }
            RemoveExpandHandles();
        }

        /// <summary>
        /// Returns all x-coordinates of start-points of subitems.
        /// </summary>
        /// <returns>The list of all x-coordinates of corresponding items.</returns>
        internal List<long> GetSubItemStarts()
        {
            List<long> starts = new List<long>();
            foreach (var il in _layers)
            {
                // Layer points are relative to this item, since the offset is 0.
                starts.AddRange(il.GetSnapPositions(0));
            }
            if(ParentLayer != null)
            {
                foreach(var ptl in ParentLayer.CollectTimelinePositions())
                {
                    // Stops at the first parent point at or past End; this relies on QQ returning
                    // points in ascending order.
                    if (ptl >= this.End)
                        break;
                    else if (ptl > this.Start)
                        starts.Add(ptl - this.Start);
                }
            }
            starts.Sort();
            return starts;
        }
	    
        /// <inheritdoc/>
        internal override List<long> GetStopPositionsForVerticalLine(long a)
        {
            List<long> points = new List<long>();
            foreach (var il in _layers)
            {
                points.AddRange(il.GetSnapPositions(Start + a));                        
            }

            // Disabled fades add no points.
            if (_fadeIn != null && _fadeIn.IsRegionEnabled == true)
            {
                points.Add(Start + _fadeIn.Length + a);                
            }
            if (_fadeOut != null && _fadeOut.IsRegionEnabled == true)
            {
                points.Add(End - _fadeOut.Length + a);                
            }
            // Both item edges are always included, moved by a.
            points.Add(Start + a);
            points.Add(End + a);
            return points;
        }

        /// <summary>
        /// Minimum length of an effect in time units, set by the timeline from its zoom level; no
        /// item is resized below it (<see cref="MinimalSize"/>).
        /// </summary>
        internal static double MinEffectLength;

        /// <summary>
        /// Places the item on its canvas at its start.
        /// </summary>
        internal void UpdateMargin()
        {
            setPosition();
        }

        /// <summary>
        /// Keeps the item at least as long as its content's minimum size.
        /// </summary>
        private void AdjustModelLength()
        {
            if (_context != null && Length < _context.MinimumSize)
            {
                Length = _context.MinimumSize;
            }
        }

        internal void RaiseTrackChanged()
        {
            RaiseEvent(new RoutedEventArgs(EffectsTimelineBase.ChangedTrackEvent, this));
            RaiseEvent(new RoutedEventArgs(EffectsTimelineBase.RebuildSubTreeEvent, this));
        }

        internal void RemoveLayer(ItemLayer layer)
        {
            _layers.Remove(layer);
            for (int l = 0; l < _layers.Count; ++l)
                _layers[l].Index = l;
            RaiseTrackChanged();
        }

        private static void HandleResizableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (TimelineEffectItem)d;
            me.UpdateSides();
        }
        private static void HandleStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (TimelineEffectItem)d;
            var oldState = (TimelineItemState)e.OldValue;
            var newState = (TimelineItemState)e.NewValue;
            // Active raises the item and its layers to Z index 100; when it leaves Active they
            // return to 1.
            if (newState == TimelineItemState.Active)
                me.SetLayersZIndex(100); // bring upper to front            
            #region Set ZIndex
            else if (oldState == TimelineItemState.Active)
                me.SetLayersZIndex(1); // bring back normal

            else if (newState == TimelineItemState.Inactive)
                me.RemoveExpandHandles();
            #endregion
        }

        private void SetLayersZIndex(int zInstert)
        {
            Panel.SetZIndex(this, zInstert);
            foreach(var layer in _layers)
            {
                layer.BringToFront(zInstert);
            }
        }
	    
	    private void FindContentCanvas()
	    {
			Grid parent = null;
			DependencyObject outerParent = VisualTreeHelper.GetParent(this);
			// Walks up the visual tree to the nearest Grid named PART_Content; the canvas stays
			// null if there is none.
			while (outerParent != null)
			{
				if (outerParent is Grid)
				{
					Grid grid = (Grid)outerParent;
					if (grid.Name == "PART_Content")
					{
						parent = grid;
						break;
					}
				}
				outerParent = VisualTreeHelper.GetParent(outerParent);
			}
            _contentCanvas = (Canvas)parent?.FindName("PART_ContentCanvas");
        }

        private void UpdateCaption()
        {
            if (_textBlock != null)
            {
                _textBlock.Text = _caption;
                InvalidateVisual();
            }
        }

        private void AddFadeRegions()
        {
            if (_client != null)
            {
                if (_fadeIn != null)
                {
                    _client.Children.Add(_fadeIn);
                    _fadeIn.UpdatePostion();
                }
                if (_fadeOut != null)
                {
                    _client.Children.Add(_fadeOut);
                    _fadeOut.UpdatePostion();
                }
            }
        }

        private void AttachSideHandlers(Rectangle i)
        {
            if (i != null)
            {
                i.MouseEnter += EnterSideHandler;
                i.MouseLeave += LeaveSideHandler;
                i.MouseDown += MouseDownHandler;
            }
        }

        private static void EnterSideHandler(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.SizeWE;
        }
        private static void LeaveSideHandler(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void InsertAnimationLayer(AnimationLayer anim)
        {
            int idx = 0;
            // Finds the first layer that is not an animation layer, so new animation layers go
            // after the existing ones and before ordinary layers.
            for (; idx < _layers.Count; idx += 1)
            {
                var xx = _layers[idx] as AnimationLayer;
                if (xx == null)
                {
                    break;
                }
            }
            this.InsertLayer(idx, anim);
        }
        

        private void UpdateSides()
        {
            if (_leftSide == null || _rightSide == null)
            {
                return;
            }
            var accentColorConverter = new BrushConverter();
            // An anchored side is greyed and cannot be dragged; a free side is transparent but can
            // be hit.
            if (Resizable)
            {
                if (IsAnchoredLeft == false)
                {
                    _leftSide.Fill = Brushes.Transparent;
                    _leftSide.IsHitTestVisible = true;
                }
                else
                {
                    _leftSide.Fill = accentColorConverter.ConvertFromString("#FF7C7C7C") as Brush;
                    _leftSide.IsHitTestVisible = false;
                }
                if (IsAnchoredRight == false)
                {
                    _rightSide.Fill = Brushes.Transparent;
                    _rightSide.IsHitTestVisible = true;
                }
                else
                {
                    _rightSide.Fill = accentColorConverter.ConvertFromString("#FF7C7C7C") as Brush;
                    _rightSide.IsHitTestVisible = false;
                }
            }
            else
            {
                _leftSide.Fill = Brushes.Transparent;
                _rightSide.Fill = Brushes.Transparent;
                _leftSide.IsHitTestVisible = false;
                _rightSide.IsHitTestVisible = false;
            }
        }
        
		private void RemoveExpandHandles()
		{
			if(_fadeIn != null)
				_fadeIn.RemoveExpandHandle();
			if(_fadeOut != null)
				_fadeOut.RemoveExpandHandle();
        }

        private void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // Marked unhandled so other handlers still get the click.
            if (e.ChangedButton != MouseButton.Left || !Resizable)
            {
                e.Handled = false;
                return;
            }
            if (sender == _leftSide)
            {
                RaiseEvent(new RoutedEventArgs(StartManipulationResizeLeftEvent, sender));
            }
            else if (sender == _rightSide)
            {
                RaiseEvent(new RoutedEventArgs(StartManipulationResizeRightEvent, sender));
            }
        }
        private void ChangeStart(TimelineBaseItem sitem)
        {
            // A left anchored item takes the parent's full length.
            if (IsAnchoredLeft)
                this.Length = sitem.Length;
            else
            {
                // A right anchored item ends at the parent's length; a parent of 300 and an item
                // of 500 give Start -200, so the item becomes 300 long at 0.
                this.Start = sitem.Length - this.Length;
                if (this.Start < 0)
                {
                    this.Length = this.Length + this.Start;
                    this.Start = 0;
                }
            }
        }

        /// <summary>
        /// <see cref="TimelineEffectItem"/> states.
        /// </summary>
        public enum TimelineItemState
        {
            /// <summary>
            /// The item is inactive.
            /// </summary>
            Inactive,
            /// <summary>
            /// The item is active,
            /// </summary>
            Active,
            /// <summary>
            /// The item is invalid.
            /// </summary>
            Invalid,

            /// <summary>
            /// The item is adaptable
            /// </summary>
            Adaptable,
            /// <summary>
            /// The item is valid.
            /// </summary>
            Valid,
            /// <summary>
            /// The item is selected.
            /// </summary>
            Selected,
            Normal,
            New,
            OutSide,
            Dropped,
            ValidDrop,
            InvalidDrop,
            AdaptableDrop
        }
    }
}

/*
 * Draws the fade-in and fade-out parts of a timeline effect item, with lengths in time units, and
 * lets the user drag their inner edge to change that length. FadeRegion holds the drag logic. A
 * left press on the edge captures the mouse, loads snap points and a maximum from the parent item,
 * and later moves map the pointer through GetTragetPosition and the snap points into Move. Each
 * change raises the bubbling Resize event. The two subclasses mirror each other: fade-in grows
 * from the item start, and fade-out grows back from the item end.
 */
namespace Sympholight.Timeline.View
{
    using Torverex.Content.Model;
    using Sympholight.Timeline.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    public class FadeInRegion : FadeRegion
    {
        private long maximum;
        static FadeInRegion()
        {
            // Makes the theme style keyed to FadeInRegion apply instead of the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FadeInRegion), new FrameworkPropertyMetadata(typeof(FadeInRegion)));
        }

        public FadeInRegion(long length, IFadeRegion content) : base(length, content)
        {
        }

        /// <summary>
        /// The draggable edge of a fade-in is its end, which equals its length from the item start.
        /// </summary>
        internal override long CurrentPosition
        {
            get
            {
                return base.Length;
            }
        }


        protected override bool IsAtEdge(double position)
        {
            // Only the rightmost 2 pixels count as the edge.
            if (position > (base.Width - 2.0))
            {
                return true;
            }
            return false;
        }

        protected override void Move(long position)
        {
            // Clamped so the fade-in never runs into the fade-out.
            base.Length = (position <= this.maximum) ? position : this.maximum;
        }

        /// <summary>
        /// Pointer x in region pixels. Under 5 px snaps to no fade; inside the parent item width it
        /// becomes time units capped at the maximum; further right keeps the current value, so Move
        /// is skipped.
        /// </summary>
        protected override long GetTragetPosition(double position)
        {
            if (position < 5.0)
            {
                return 0L;
            }
            if ((position >= 5.0) && (position < base.ParentItem.Width))
            {
                long num = (long)(position * base.TimeUnitsPerPixel);
                if (num > this.maximum)
                {
                    return this.maximum;
                }
                return num;
            }
            return this.CurrentPosition;
        }

        protected override void SetMaximum()
        {
            // Set on each drag start from the parent's current sizes.
            this.maximum = base.ParentItem.Length - base.ParentItem.FadeOutLength;
        }
    }

    public class FadeOutRegion : FadeRegion
    {
        private long maximum;
        static FadeOutRegion()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FadeOutRegion), new FrameworkPropertyMetadata(typeof(FadeOutRegion)));
        }

        public FadeOutRegion(long length, IFadeRegion content) : base(length, content)
        {
        }

        /// <summary>
        /// The fade-out edge is where it begins, counted from the item start: item length minus
        /// fade length.
        /// </summary>
        internal override long CurrentPosition
        {
            get
            {
                return (base.ParentItem.Length - base.Length);
            }
        }

        protected override bool IsAtEdge(double position)
        {
            // Only the leftmost 2 pixels count as the edge.
            if (position < 2.0)
            {
                return true;
            }
            return false;
        }

        protected override void Move(long position)
        {
            // Converts the edge position back into a fade length, e.g. item 1000 and edge 700 give
            // length 300, capped at the maximum.
            position = base.ParentItem.Length - position;
            base.Length = (position <= this.maximum) ? position : this.maximum;
        }

        protected override long GetTragetPosition(double position)
        {
            // Distance of the pointer from this region's right edge. Under 5 px means no fade,
            // with the edge at the item end; inside the item width it becomes the mirrored time
            // position.
            double num = base.Width - position;
            if (num < 5.0)
            {
                return base.ParentItem.Length;
            }
            if ((num >= 5.0) && (num < base.ParentItem.Width))
            {
                long num2 = (long)(num * base.TimeUnitsPerPixel);
                return (base.ParentItem.Length - num2);
            }
            return this.CurrentPosition;
        }

        protected override void SetMaximum()
        {
            this.maximum = base.ParentItem.Length - base.ParentItem.FadeInLength;
        }
    }

    public abstract class FadeRegion : TimeScaledSection
    {
        private DragState dragState;
        public static readonly DependencyProperty CurveProperty = DependencyProperty.Register("Curve", typeof(InterpolationType), typeof(FadeRegion));
        private readonly IFadeRegion context;
        private TimelineEffectItem parentItem;
        private int ignoredMoves;
        private List<long> snapPositions = new List<long>();
        /// <summary>
        /// Registers itself as the view of its context and copies the interpolation type into
        /// Curve.
        /// </summary>
        protected FadeRegion(long length, IFadeRegion context)
        {
            base.Length = length;
            this.context = context;
            context.RegionView = this;
            this.Curve = context.Type;
        }

        public void UpdatePostion()
        {
            double timeUnitsPerPixel = base.TimeUnitsPerPixel;
            if (timeUnitsPerPixel > 0.0)
            {
                // Pixel width is length over scale plus 3: length 1000 at 10 units per pixel gives
                // 103.
                double num2 = (Math.Floor((double)(((double)base.Length) / timeUnitsPerPixel))) + 3.0;
                base.Width = num2;
            }
        }

        public void AddExpandHandle()
        {
            double timeUnitsPerPixel = base.TimeUnitsPerPixel;
            // Widens tiny regions to 12 px so the edge can still be grabbed; RemoveExpandHandle
            // goes back to the scaled width.
            if ((timeUnitsPerPixel > 0.0) && ((Math.Floor((double)(((double)base.Length) / timeUnitsPerPixel))) + 3.0) < 12.0)
            {
                base.Width = 12.0;
            }
        }

        public void RemoveExpandHandle()
        {
            this.UpdatePostion();
        }

        public IFadeRegion Context
        {
            get
            {
                return this.context;
            }
        }

        internal bool IsRegionEnabled
        {
            get
            {
                return this.Context.IsEnabled;
            }
        }

        internal TimelineEffectItem ParentItem
        {
            get
            {
                return this.parentItem;
            }
            set
            {
                this.parentItem = value;
            }
        }

        internal static readonly RoutedEvent ResizeEvent = EventManager.RegisterRoutedEvent("Resize", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FadeRegion));

        internal InterpolationType Curve
        {
            get
            {
                return (InterpolationType)this.GetValue(CurveProperty);
            }
            set
            {
                this.SetValue(CurveProperty, value);
            }
        }

        internal abstract long CurrentPosition
        {
            get;
        }

        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            this.UpdatePostion();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if ((e.LeftButton == MouseButtonState.Pressed) && (this.dragState == DragState.Resizing))
            {
                e.Handled = true;
                // The first three moves after the press are swallowed; they are set in
                // OnMouseLeftButtonDown.
                if (this.ignoredMoves > 0)
                {
                    this.ignoredMoves--;
                    return;
                }
                long tragetPosition = this.GetTragetPosition(e.GetPosition(this).X);
                // A negative snap result means no snap point is near.
                long num2 = SnapUtility.GetSnapPosition(tragetPosition, this.snapPositions);
                if (num2 >= 0)
                {
                    tragetPosition = num2;
                }
                // Move and the Resize event happen only when the position really changes.
                if (tragetPosition != this.CurrentPosition)
                {
                    this.Move(tragetPosition);
                    this.RaiseEvent(new RoutedEventArgs(ResizeEvent, this));
                }
            }
            else
            {
                // When not dragging, the pointer shows the resize cursor only over the edge.
                Mouse.OverrideCursor = this.IsAtEdge(e.GetPosition(this).X) ? Cursors.SizeWE : null;
            }
        }

        protected abstract bool IsAtEdge(double position);

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            base.OnMouseLeave(e);
        }

        protected abstract void SetMaximum();

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (this.IsAtEdge(e.GetPosition(this).X) && this.CaptureMouse())
            {
                this.dragState = DragState.Resizing;
                this.ignoredMoves = 3;
                // Snap points are the starts of the parent item's sub-items, read once per drag.
                this.snapPositions = this.ParentItem.GetSubItemStarts();
                this.SetMaximum();
                e.Handled = true;
            }
            else
            {
                this.dragState = DragState.None;
            }
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Any release ends the drag, even if it never started.
            this.dragState = DragState.None;
            this.ReleaseMouseCapture();
            base.OnMouseLeftButtonUp(e);
        }

        protected abstract void Move(long position);

        protected abstract long GetTragetPosition(double position);

        // Nested Types
        private enum DragState
        {
            None,
            Resizing
        }
    }
}

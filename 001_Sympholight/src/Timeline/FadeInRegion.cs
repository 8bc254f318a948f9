/*
 * Fade-in and fade-out handles turn a pointer position in pixels into a time inside the parent
 * timeline item and store it as the fade's Length. The base FadeRegion drives them through
 * IsAtEdge, GetTragetPosition, Move and SetMaximum. Each type keeps a maximal limit equal to the
 * parent's length minus the opposite fade, so the two fades cannot overlap. Fade-in counts time
 * from the item's start, while fade-out counts back from the item's end.
 */
using System.Windows;

namespace Sympholight.Timeline
{
    public class FadeInRegion : FadeRegion
    {
        static FadeInRegion()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FadeInRegion), new FrameworkPropertyMetadata(typeof(FadeInRegion)));
        }

        public FadeInRegion(long length, IFadeRegion content)
            : base(length, content)
        {
        }
        private long maximal;
        /// <summary>
        /// For a fade-in, the boundary time is simply the fade length measured from the item's
        /// start.
        /// </summary>
        internal override long CurrentPosition => this.Length;

        /// <summary>
        /// True only when the pointer is within Radius pixels of the region's right side.
        /// </summary>
        protected override bool IsAtEdge(double position)
            => !(position <= this.Width - Radius);

        /// <summary>
        /// maximal stays 0 until SetMaximum runs, so a Move before then clamps Length to 0.
        /// </summary>
        protected override void Move(long position)
            => this.Length = position <= maximal ? position : maximal;

        /// <summary>
        /// Below Radius the fade snaps to zero, and past the parent's width the current position is
        /// kept. In between, pixels are scaled, so with 10 time units per pixel, 25 pixels gives
        /// 250, or maximal if that is smaller.
        /// </summary>
        protected override long GetTragetPosition(double position)
        {
            if (position < Radius)
                return 0;
            else if (position >= Radius && position < ParentItem.Width)
            {
                var pos = (long)(position * this.TimeUnitsPerPixel);
                if (pos > maximal)
                    return maximal;
                return pos;
            }
            else
                return this.CurrentPosition;
        }
        protected override void SetMaximum()
            => this.maximal = this.ParentItem.Length - this.ParentItem.FadeOutLength;
    }

    public class FadeOutRegion : FadeRegion
    {
        static FadeOutRegion()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FadeOutRegion), new FrameworkPropertyMetadata(typeof(FadeOutRegion)));
        }
        public FadeOutRegion(long length, IFadeRegion content)
            : base(length, content)
        {
        }
        private long maximal;

        /// <summary>
        /// The boundary is where the fade-out begins, counted from the item's start.
        /// </summary>
        internal override long CurrentPosition
            => this.ParentItem.Length - this.Length;

        protected override bool IsAtEdge(double position)
            => !(position >= Radius);

        /// <summary>
        /// Turns the absolute boundary time back into a length measured from the item's end before
        /// clamping.
        /// </summary>
        protected override void Move(long position)
        {
            position = this.ParentItem.Length - position;
            this.Length = position <= maximal ? position : maximal;
        }
        /// <summary>
        /// The pointer's distance from the right side is measured. With Width 100 and position 70,
        /// that is 30 pixels, or 300 time units at 10 per pixel, so the result is the parent length
        /// minus 300. Clamping is left to Move.
        /// </summary>
        protected override long GetTragetPosition(double position)
        {
            var pos = this.Width - position;
            if (pos < Radius)
                return this.ParentItem.Length;
            else if (pos >= Radius && pos < ParentItem.Width)
            {
                var time = (long)(pos * this.TimeUnitsPerPixel);
                return this.ParentItem.Length - time;
            }
            else
                return this.CurrentPosition;
        }
        protected override void SetMaximum()
            => this.maximal = this.ParentItem.Length - this.ParentItem.FadeInLength;
    }
}

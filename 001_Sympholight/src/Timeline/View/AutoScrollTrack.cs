/*
 * A timeline track that moves its visible time range while the pointer drags near its left or
 * right edge. One DispatcherTimer and one scroll mode are static, so every instance shares them,
 * and each constructed track adds its own tick handler to that timer. Pressing the mouse (when
 * enabled and in the expected mode) starts the timer; releasing or leaving stops it; entering with
 * the left button held restarts it. On each tick the pointer X becomes a time position,
 * GetScrollDelta picks a forward or backward step from the edge zones, Offset is moved through
 * NewOffset, and OnScrolled lets subclasses follow.
 */
using Sympholight.Timeline.View;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using A;

namespace Sympholight.Timeline.View
{
    internal class AutoScrollTrack : TimelineBaseTrack
    {
        /// <summary>
        /// Changing this value runs HandleIsScrollEnabledChanged, which switches the shared timer's
        /// interval between two settings.
        /// </summary>
        public static readonly DependencyProperty IsScrollEnabledProperty;

        private static long ScrollRegion;

        private static long ScrollOffset;

        /// <summary>
        /// Static, so stopping it from any one track stops auto-scrolling for every track.
        /// </summary>
        private static readonly System.Windows.Threading.DispatcherTimer _scrolltimer;

        /// <summary>
        /// Shared by all tracks; it gates OnPreviewMouseDown and OnMouseEnter and is changed only
        /// by the mouse handlers.
        /// </summary>
        private static AutoScrollTrack.ScrollMode _scrollMode;

        static AutoScrollTrack()
        {
            _scrolltimer = new System.Windows.Threading.DispatcherTimer();
            _scrollMode = (AutoScrollTrack.ScrollMode)OF.IQ(46482);
            // The callback fires only when the value changes, so registering the default does not
            // call UpdateScrollInterval.
            IsScrollEnabledProperty = System.Windows.DependencyProperty.Register(MF.IQ(94878), typeof(bool), typeof(AutoScrollTrack), new System.Windows.FrameworkPropertyMetadata(OF.IQ(46486) != 0, new System.Windows.PropertyChangedCallback(HandleIsScrollEnabledChanged)));
        }

        public AutoScrollTrack(double size) : base(size)
        {
            // A weak subscription keeps the long-lived static timer from holding every track
            // alive. Each new track adds one more handler, so one tick runs ScrollTimerTick on all
            // live tracks.
            System.Windows.WeakEventManager<System.Windows.Threading.DispatcherTimer, System.EventArgs>.AddHandler(_scrolltimer, MF.IQ(94909), ScrollTimerTick);
            // The TimeSpan(long) constructor counts 100-nanosecond ticks. Each new track resets
            // the shared interval and overwrites any value set earlier by UpdateScrollInterval.
            _scrolltimer.Interval = new System.TimeSpan((long)OF.IQ(46490));
        }

        public bool IsScrollEnabled
        {
            get
            {
                return (bool)this.GetValue(IsScrollEnabledProperty);
            }
            set
            {
                this.SetValue(IsScrollEnabledProperty, value);
            }
        }

        /// <summary>
        /// The position is clamped into the visible span [Offset, end]. With Offset 1000,
        /// VisibleLength 500 px and 2 time units per pixel, end is 2000, so a position of 2200
        /// becomes 2000. The forward zone is tested first, so it wins when a narrow track makes the
        /// two zones overlap. A backward step comes back negated.
        /// </summary>
        protected long GetScrollDelta(long position)
        {
            // A track narrower than this threshold returns before any zone test.
            if (VisibleLength < OF.iqe(46362))
            {
                return OF.IQ(46370);
            }
            long end = Offset + (long)System.Math.Round(VisibleLength * TimeUnitsPerPixel);
            if (position < Offset)
            {
                position = Offset;
            }
            else if (position > end)
            {
                position = end;
            }
            long delta = this.GetForwardScrollDelta(position);
            if (delta > OF.IQ(46374))
            {
                return delta;
            }
            delta = this.GetBackwardScrollDelta(position);
            if (delta > OF.IQ(46378))
            {
                return -delta;
            }
            return OF.IQ(46382);
        }

        protected virtual void ScrollTimerTick(object sender, System.EventArgs e)
        {
            if (!CanScroll())
            {
                return;
            }
            // The pointer X relative to Client is converted to time units from Offset. With Offset
            // 1000, X 10 and 2 units per pixel, the position is 1020.
            long position = Offset + (long)System.Math.Round(System.Windows.Input.Mouse.GetPosition(Client).X * TimeUnitsPerPixel);
            long delta = GetScrollDelta(position);
            // OnScrolled runs only after a nonzero step has actually moved Offset.
            if (delta != 0L)
            {
                Offset = NewOffset(Offset + delta);
            }
            if (delta == 0L)
            {
                return;
            }
            this.OnScrolled(delta);
        }

        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // The press does nothing unless the button state matches, scrolling is enabled and the
            // shared mode matches. It then starts the shared timer and switches the mode.
            if ((int)e.LeftButton != OF.IQ(46386) || !IsScrollEnabled || (int)_scrollMode != OF.IQ(46390))
            {
                return;
            }
            _scrolltimer.Start();
            _scrollMode = (AutoScrollTrack.ScrollMode)OF.IQ(46394);
        }

        protected override void OnPreviewMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing stops the timer for all tracks and resets the shared mode.
            _scrolltimer.Stop();
            _scrollMode = (AutoScrollTrack.ScrollMode)OF.IQ(46398);
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving stops the timer but keeps _scrollMode, which OnMouseEnter checks on
            // re-entry.
            _scrolltimer.Stop();
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Entry acts only in mode None. With the left button released it only sets the mode;
            // with the button held it restarts the timer and keeps the mode.
            if (_scrollMode != AutoScrollTrack.ScrollMode.None)
            {
                return;
            }
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                _scrollMode = (AutoScrollTrack.ScrollMode)OF.IQ(46402);
                return;
            }
            _scrolltimer.Start();
        }

        /// <summary>
        /// Called after each nonzero scroll with the signed step in time units; the base does
        /// nothing.
        /// </summary>
        internal virtual void OnScrolled(long delta)
        {
        }

        private static void HandleIsScrollEnabledChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((AutoScrollTrack)d).UpdateScrollInterval();
        }

        private bool CanScroll()
        {
            if (Client == null)
            {
                // Without a Client there is no pointer position to test, so a fixed flag is
                // returned.
                return OF.IQ(46406) != 0;
            }
            double y = System.Windows.Input.Mouse.GetPosition(Client).Y;
            // The pointer Y must lie above the lower threshold and at or below
            // Client.ActualHeight.
            if (y > OF.iqe(46410) && y <= Client.ActualHeight)
            {
                return OF.IQ(46418) != 0;
            }
            return OF.IQ(46422) != 0;
        }

        private void UpdateScrollInterval()
        {
            // The disabled branch uses the TimeSpan(days, hours, minutes, seconds) constructor.
            _scrolltimer.Interval = (IsScrollEnabled ? new System.TimeSpan((long)OF.IQ(46442)) : new TimeSpan(OF.IQ(46426), OF.IQ(46430), OF.IQ(46434), OF.IQ(46438)));
        }

        private long GetForwardScrollDelta(long position)
        {
            double unitsPerPixel = TimeUnitsPerPixel;
            long end = Offset + (long)System.Math.Round(VisibleLength * unitsPerPixel);
            // The forward zone is a band of pixels just before end, open at its start and closed
            // at end.
            if (end - OF.iqe(46446) * unitsPerPixel < position && position <= end)
            {
                // Casting unitsPerPixel to long truncates (2.7 becomes 2). Below one unit per
                // pixel the cast gives 0, so the step is 0 whatever the factor.
                return OF.IQ(46454) * (long)unitsPerPixel;
            }
            return OF.IQ(46458);
        }

        private long GetBackwardScrollDelta(long position)
        {
            double unitsPerPixel = TimeUnitsPerPixel;
            // At Offset 0 this returns early, without testing the zone.
            if (Offset == 0L)
            {
                return OF.IQ(46462);
            }
            // The backward zone starts at Offset, inclusive, and ends a fixed number of pixels
            // later, exclusive.
            if (Offset <= position && position < Offset + OF.iqe(46466) * unitsPerPixel)
            {
                return OF.IQ(46474) * (long)unitsPerPixel;
            }
            return OF.IQ(46478);
        }

        private enum ScrollMode
        {
            None,
            Ready
        }
    }
}

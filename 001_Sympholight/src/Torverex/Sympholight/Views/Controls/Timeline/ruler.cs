/*
 * Draws a horizontal time ruler onto a templated canvas. Offset is treated as the time in
 * milliseconds at the left edge, and TimeUnitsPerPixel as milliseconds per pixel. DrawRuler clears
 * the canvas and, depending on zoom, runs the millisecond, second, minute, hour and day passes
 * from finest to coarsest. Every pass adds marks through DrawTick, and the shared tickLevel field
 * grows after each layer, so coarser marks get heavier strokes. Redraws happen when the template
 * is applied, when the scale changes and on every render; an Offset change triggers a render
 * through InvalidateVisual. A red cursor line and MousePositionText follow the mouse over the
 * nearest ancestor Grid, and a left click hands mouse capture to the attached track and raises the
 * cursor events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sympholight.Timeline.View;

namespace Torverex.Sympholight.Views.Controls.Timeline
{
    /// <summary>
    /// OnApplyTemplate casts this part directly to Canvas. A part of another type would throw an
    /// invalid cast. A missing part leaves ruler null, and drawing is then skipped.
    /// </summary>
    [TemplatePart(Name = RulerPart, Type = typeof(Canvas))]
    internal sealed class Ruler : TimeScaledControl
    {
        /// <summary>
        /// Registered with the bubbling strategy, so when it is raised from a Ruler, handlers on
        /// its ancestors receive it.
        /// </summary>
        public static readonly RoutedEvent SetShowLengthEvent = EventManager.RegisterRoutedEvent("SetShowLength", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Ruler));

        /// <summary>
        /// Holds the formatted time under the mouse. It is an empty string when the pointer is left
        /// of the canvas, has left the grid, or points past the ten-year cap.
        /// </summary>
        public static readonly DependencyProperty MousePositionTextProperty;

        /// <summary>
        /// Shares the track's Offset property. GetTimeSpan and the mouse handler read it as
        /// milliseconds at the canvas's left edge.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty;

        /// <summary>
        /// Shares TimeLine's ShowLength with no change callback here, so changing it does not
        /// redraw the ruler.
        /// </summary>
        public static readonly DependencyProperty ShowLengthProperty;

        /// <summary>
        /// Name of the required Canvas template part that all drawing targets.
        /// </summary>
        private const string RulerPart = "PART_Ruler";
        private const double ScaleHeight = 20;
        /// <summary>
        /// Minimum pixel spacing a tick layer must exceed before it is drawn. DrawRuler also
        /// multiplies it into its zoom threshold.
        /// </summary>
        private const double TickSize = 1;

        /// <summary>
        /// Time constants in milliseconds, the same unit as Offset and TimeUnitsPerPixel; Day works
        /// out to 86,400,000.
        /// </summary>
        private const long Second = 1000;
        private const long Minute = Second * 60;
        private const long Hour = Minute * 60;
        private const long Day = Hour * 24;

        /// <summary>
        /// Red vertical line that follows the pointer. It stays null until OnApplyTemplate creates
        /// it, so the first DrawRuler there does not add it.
        /// </summary>
        private Line cursor;

        /// <summary>
        /// Canvas taken from the template; every drawing method and both mouse handlers change its
        /// children.
        /// </summary>
        private Canvas ruler;

        /// <summary>
        /// Set through SetNormalTrack and given mouse capture on a left click. It may be null,
        /// which OnMouseDown checks with ?.
        /// </summary>
        private TimelineBaseTrack track;
        /// <summary>
        /// Weight shared between the passes and DrawTick. DrawRuler resets it to 80 and each
        /// completed layer raises it, so later, coarser layers draw thicker lines.
        /// </summary>
        private int tickLevel = 80;

        static Ruler()
        {
            var type = typeof(Ruler);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));

            // The change callback makes an Offset change invalidate the visual, which leads to
            // OnRender and DrawRuler, so the ruler scrolls with the track's offset.
            OffsetProperty = TimelineBaseTrack.OffsetProperty.AddOwner(
                ownerType: type,
                typeMetadata: new FrameworkPropertyMetadata(new PropertyChangedCallback(HandleOffsetChanged))
            );

            // Added as owner without metadata, so the ruler inherits TimeLine's default and
            // registers no callback of its own.
            ShowLengthProperty = TimeLine.ShowLengthProperty.AddOwner(
                ownerType: type
                );
            MousePositionTextProperty = DependencyProperty.Register("MousePositionText", typeof(string), type);
        }

        #region Dependency properties and .net properties

        public string MousePositionText
        {
            get { return (string)GetValue(MousePositionTextProperty); }
            set { SetValue(MousePositionTextProperty, value); }
        }

        public long Offset
        {
            get { return (long)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public long ShowLength
        {
            get { return (long)GetValue(ShowLengthProperty); }
            set { SetValue(ShowLengthProperty, value); }
        }

        /// <summary>
        /// Has no default handler, so OnMouseDown invokes it with a null check.
        /// </summary>
        internal event Action StartCursorManipulation;

        /// <summary>
        /// Starts with an empty delegate so OnMouseDown can invoke it without a null check.
        /// </summary>
        internal event Action SetCursor = delegate () { };

        #endregion Dependency properties and .net properties

        /// <summary>
        /// Stores the track that takes mouse capture when the ruler is left-clicked. Until this is
        /// called, clicks only raise the events.
        /// </summary>
        public void SetNormalTrack(TimelineBaseTrack track)
        {
            this.track = track;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild returns null for a missing part, and casting null keeps ruler null.
            this.ruler = (Canvas)this.GetTemplateChild(RulerPart);

            // Drawn before the cursor line exists, so this first pass adds no cursor.
            this.DrawRuler();
            #region Preview Mouse Move

            Grid grid = null;
            // Walks up the visual tree to the nearest Grid ancestor. Tracking is attached there so
            // the cursor follows the pointer across the whole grid, not only over the ruler.
            // Without a Grid ancestor the cursor and MousePositionText never update.
            for (DependencyObject dependencyObject = VisualTreeHelper.GetParent(this); dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
            {
                if (dependencyObject is Grid)
                {
                    grid = (Grid)dependencyObject;
                    break;
                }
            }
            if (grid != null)
            {
                // PreviewMouseMove tunnels down from the grid, so this handler runs even when a
                // child element handles the ordinary MouseMove.
                grid.PreviewMouseMove += new MouseEventHandler(this.MouseMoveHandler);
                grid.MouseLeave += new MouseEventHandler(this.MouseLeaveHandler);
            }

            // Only the stroke is set here; MouseMoveHandler sets the coordinates on each move.
            this.cursor = new Line
            {
                Stroke = System.Windows.Media.Brushes.Red,
                StrokeThickness = 1
            };

            #endregion Preview Mouse Move
        }

        /// <summary>
        /// Halves the value. DrawTick passes 10, so labels use font size 5.
        /// </summary>
        public static double Scale(double value)
        {
            return value * 1 / 2;
        }

        /// <summary>
        /// Offset change callback; d is always the Ruler whose Offset changed, because the property
        /// was added to this owner with this callback.
        /// </summary>
        protected static void HandleOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = (Ruler)d;
            sender.SetVisual();
        }

        /// <summary>
        /// InvalidateVisual only schedules a render; the actual rebuild happens in OnRender through
        /// DrawRuler.
        /// </summary>
        protected void SetVisual()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// The pixel spacing of every layer depends on TimeUnitsPerPixel, so the canvas is rebuilt
        /// whenever the base reports a scale change.
        /// </summary>
        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            DrawRuler();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button acts. Capture moves to the track before the events fire, so
            // their handlers run with the track already receiving mouse input.
            if (e.ChangedButton == MouseButton.Left)
            {
                track?.CaptureMouse();
                StartCursorManipulation?.Invoke();
                SetCursor.Invoke();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Releases any mouse capture held by this control itself.
            this.ReleaseMouseCapture();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Rebuilds all canvas children on each render pass.
            DrawRuler();
        }

        protected void DrawRuler()
        {
            // Without the template part there is nothing to draw on.
            if (ruler == null) { return;}

            // Clearing also removes the cursor, which is why it is re-added next. Otherwise a
            // redraw would hide it until the mouse moves again.
            ruler.Children.Clear();

            if (cursor != null)
            {
                ruler.Children.Add(cursor);
            }

            // With TickSize 1 this equals milliseconds per pixel. At 200 ms per pixel the
            // millisecond layer is skipped (200 > 1), while seconds (≤ 500), minutes (≤ 1000),
            // hours and days are drawn. At 2,000 ms per pixel only hours and days remain.
            var tickDistance = TickSize * TimeUnitsPerPixel;

            // Reset so that weights do not keep growing across repeated redraws.
            tickLevel = 80;

            // Passes run from finest to coarsest, so each coarser pass starts with the tickLevel
            // raised by the finer passes that ran before it.
            if (tickDistance <= 1)
            {
                DrawMilliseconds();
            }

            if (tickDistance <= 1000 / 2)
            {
                DrawSeconds();
            }

            if (tickDistance <= 1000)
            {
                DrawMinutes();
            }

            if (tickDistance <= Ruler.Hour)
            {
                DrawHours();
            }

            if (tickDistance <= Ruler.Day)
            {
                DrawDays();
            }
        }

        #region Event Handlers

        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            if (ruler == null) { return; }

            // Position is taken relative to the canvas even though the event comes from the grid.
            // It is negative when the pointer is left of the canvas.
            double x = e.GetPosition(this.ruler).X;

            // Removing first keeps the later Add from inserting the same element twice, which WPF
            // rejects. Removing an element that is not in the collection does nothing.
            this.ruler.Children.Remove(cursor);


            // Left of the canvas the cursor stays removed and the text is blanked.
            if (x < 0)
            {
                MousePositionText = "";
                return;
            }

            // Vertical line from the control's Height at the bottom up to Y 0 at the top.
            this.cursor.X1 = x;
            this.cursor.Y1 = this.Height;
            this.cursor.X2 = x;
            this.cursor.Y2 = 0;

            ruler.Children.Add(cursor);

            // Milliseconds under the pointer. For example, Offset 60,000 at 50 ms per pixel with x
            // = 200 gives 70,000 ms.
            var time = Offset + x * TimeUnitsPerPixel;

            // The cap is 315,360,000,000 ms, ten 365-day years. Times past it show no text.
            if (time > 1000L * 60 * 60 * 24 * 365 * 10)
            {
                MousePositionText = string.Empty;
                return;
            }
            var ts = TimeSpan.FromMilliseconds(time);

            // Example: 3,723,045 ms is 1 h 2 min 3 s 45 ms, so the base text is "02:03:045". Hours
            // are present, so it becomes "01:02:03:045". Days are prefixed unpadded, such as
            // "1:00:…".
            string text = string.Format("{0:00}:{1:00}:{2:000}", ts.Minutes, ts.Seconds, ts.Milliseconds);

            if (ts.Hours > 0 || ts.Days > 0)
            {
                text = String.Format("{0:00}:{1}", ts.Hours, text);
            }
            if (ts.Days > 0)
            {
                text = ts.Days + ":" + text;
            }
            MousePositionText = text;
        }

        private void MouseLeaveHandler(object sender, MouseEventArgs e)
        {
            // Hides the cursor and blanks the text once the pointer leaves the grid.
            ruler.Children.Remove(cursor);
            MousePositionText = "";
        }

        #endregion Event Handlers

        /// <summary>
        /// Every pass aligns its first mark from this span's Days, Hours, Minutes, Seconds and
        /// Milliseconds components.
        /// </summary>
        private TimeSpan GetTimeSpan()
        {
            return TimeSpan.FromMilliseconds(Offset);
        }

        // Render 1 ms
        private void DrawMilliseconds()
        {
            // Unlabelled ticks start at x 0 and are spaced by pixels per millisecond. At 0.25 ms
            // per pixel that is one tick every 4 pixels.
            double actualWidth = ruler.ActualWidth;
            var tickDistance = TickSize / TimeUnitsPerPixel;

            double position = 0.0;
            while (position < actualWidth)
            {
                DrawTick(position, null);
                position += tickDistance;
            }
            // This layer raises the weight by 80, while the other layers add 90.
            tickLevel += 80;
        }

        // Render 1s
        //1 <= label <= 60s  
        private void DrawSeconds()
        {
            double FarLeftWidth = ruler.ActualWidth;
            var timeSpan = GetTimeSpan();

            // Pixel spacings for 1 s, 500 ms, 100 ms, 50 ms and 10 ms. At 2 ms per pixel they are
            // 500, 250, 50, 25 and 5 pixels.
            double secondLength = Second / TimeUnitsPerPixel;
            double halfSecondLength = secondLength / 2;
            double tenthSecondLength = halfSecondLength / 5;
            double twentiethSecondLength = halfSecondLength / 10;
            double hundredthSecondLength = twentiethSecondLength / 5;
            // Pixels from the left edge to the next whole second. If Offset ends in 234 ms at 2 ms
            // per pixel, this is 766 / 2 = 383.
            double nextSecondPos = (Second - (long)timeSpan.Milliseconds) / TimeUnitsPerPixel;
            long labelSecond;
            int labelMinute;

            if (hundredthSecondLength > TickSize)
            {
                // Unlabelled 10 ms ticks starting at the next multiple of 10 ms. From 234 ms that
                // is 6 ms ahead, 3 pixels at 2 ms per pixel.
                double dPos = (10 - timeSpan.Milliseconds % 10) / TimeUnitsPerPixel;
                while (dPos < FarLeftWidth)
                {
                    DrawTick(dPos, null);
                    dPos = dPos + hundredthSecondLength;
                }

                tickLevel += 90;
            }
            if (twentiethSecondLength > TickSize)
            {
                // Unlabelled 50 ms ticks; from 234 ms the first is 16 ms ahead, at 250.
                double dPos = (50 - timeSpan.Milliseconds % 50) / TimeUnitsPerPixel;
                while (dPos < FarLeftWidth)
                {
                    DrawTick(dPos, null);
                    dPos = dPos + twentiethSecondLength;
                }

                tickLevel += 90;
            }
            if (tenthSecondLength > TickSize)
            {
                // rawXValue is the distance in ms to the next 100 ms boundary, and rawShowValue is
                // that boundary's label. From 234 ms the first tick is 66 ms ahead and labelled
                // 300ms.
                long rawXValue = 100 - timeSpan.Milliseconds % 100;
                long rawShowValue = timeSpan.Milliseconds + rawXValue;
                double transposedXValue = rawXValue / TimeUnitsPerPixel;
                int tempSecondValue = timeSpan.Seconds;
                double tempXValue = transposedXValue;

                while (tempXValue < FarLeftWidth)
                {
                    // Multiples of 500 are skipped here because the half-second layer labels them.
                    if (rawShowValue % 500 != 0L)
                    {
                        String text = "";
                        // The seconds prefix appears only when nonzero, giving labels like
                        // "12s300ms" or "300ms".
                        if (tempSecondValue > 0)
                        {
                            text = tempSecondValue.ToString() + "s";
                        }
                        text = text + rawShowValue.ToString() + "ms";
                        DrawTick(tempXValue, text);
                    }

                    rawShowValue += 100;
                    // The test is strictly greater. A value of exactly 1000 is skipped by the %
                    // 500 check, and the following step, 1100, wraps to 100 with the second
                    // advanced.
                    if (rawShowValue > Second)
                    {
                        rawShowValue = rawShowValue - Second;
                        tempSecondValue += 1;
                    }
                    tempXValue = tempXValue + tenthSecondLength;
                }

                tickLevel += 90;
            }
            if (halfSecondLength > TickSize)
            {
                // From 234 ms the first half-second tick is 266 ms ahead and labelled 500ms. The
                // next value, 1000, is skipped, and 1500 then wraps to 500 with the second
                // advanced.
                long rawXValue = 500 - timeSpan.Milliseconds % 500;
                long rawShowValue = timeSpan.Milliseconds + rawXValue;
                double transposedXValue = rawXValue / TimeUnitsPerPixel;
                int secondValue = timeSpan.Seconds;
                double tempXValue = transposedXValue;

                while (tempXValue < FarLeftWidth)
                {
                    // Whole-second positions are left to the closing loop of this method.
                    if (rawShowValue != Second && rawShowValue != 0L)
                    {
                        String text = "";
                        if (secondValue > 0)
                        {
                            text = secondValue.ToString() + "s";
                        }
                        text = text + rawShowValue.ToString() + "ms";
                        DrawTick(tempXValue, text);
                    }

                    rawShowValue += 500;
                    if (rawShowValue > Second)
                    {
                        rawShowValue = rawShowValue - Second;
                        secondValue += 1;
                    }
                    tempXValue = tempXValue + halfSecondLength;
                }

                tickLevel += 90;
            }
            if (secondLength > TickSize)
            {
                double _xPos;

                int valA = timeSpan.Seconds;
                // Marks the half-second point next to the coming whole second and labels it with
                // "500ms". If that second is more than half a second away, the mark lies inside
                // the current second. Otherwise it lies after the boundary and the counter steps
                // up. From 234 ms the second is 766 ms away, so the mark sits 266 ms ahead.
                if (nextSecondPos > 0.5 * secondLength)
                {
                    _xPos = nextSecondPos - 0.5 * secondLength;
                }
                else
                {
                    _xPos = nextSecondPos + 0.5 * secondLength;
                    valA += 1;
                }

                double tempXValue = _xPos;
                while (tempXValue < FarLeftWidth)
                {
                    String text = "";
                    if (valA > 0)
                    {
                        if (valA >= 60)
                        {
                            // Past 60 seconds, the whole minutes are added to Offset's minutes.
                            // Minutes 2 with valA 75 gives "3m15s500ms".
                            text = (timeSpan.Minutes + valA / 60).ToString() + "m" + (valA % 60).ToString() + "s";
                        }
                        else
                        {
                            text = valA.ToString() + "s";
                        }
                    }
                    text = text + 500.ToString() + "ms";
                    DrawTick(tempXValue, text);

                    valA += 1;
                    tempXValue = tempXValue + secondLength;
                }

                tickLevel += 90;
            }

            // Labels every whole second from the next one. Multiples of ten, including the wrap to
            // 0 at each minute, are left without a mark here.
            labelSecond = timeSpan.Seconds + 1;
            labelMinute = timeSpan.Minutes;
            double startpos = nextSecondPos;
            while (startpos < FarLeftWidth)
            {
                if (labelSecond % 10 != 0L)
                {
                    String text = "";
                    if (labelMinute > 0)
                    {
                        if (labelMinute >= 60)
                        {
                            // Once minutes pass 60, whole hours are shown as Offset's total hours
                            // plus the carried hours. TotalHours 0 with labelMinute 65 gives
                            // "1:5m", followed by the seconds.
                            text = ((long)timeSpan.TotalHours + labelMinute / 60).ToString() + ":" + (labelMinute % 60).ToString() + "m";
                        }
                        else
                        {
                            text = labelMinute.ToString() + "m";
                        }
                    }
                    text = text + labelSecond.ToString() + "s";
                    DrawTick(startpos, text);
                }

                labelSecond += 1;
                // Seconds wrap at 60 and carry into the minute label.
                if (labelSecond >= 60)
                {
                    labelSecond = labelSecond - 60;
                    labelMinute = labelMinute + 1;
                }
                startpos = startpos + secondLength;
            }

            tickLevel += 90;
        }

        // Render 1m
        //1m <= label <= 60 m
        private void DrawMinutes()
        {
            double FarLeftWidth = ruler.ActualWidth;
            var timeSpan = GetTimeSpan();

            // Pixel spacings for 1 min, 10 s and 5 s. At 100 ms per pixel they are 600, 100 and 50
            // pixels.
            double minuteLength = Minute / TimeUnitsPerPixel;
            double tenSecondLength = minuteLength / 6;
            double fiveSecondLength = tenSecondLength / 2;
            long valHour;
            // Milliseconds to the next whole minute, in pixels. For Offset 1:23.400 that is 60,000
            // − 23,000 − 400 = 36,600 ms.
            double nextMinutePos = (Minute - (long)(timeSpan.Seconds * Second) - timeSpan.Milliseconds) / TimeUnitsPerPixel;
            long cursorMinuteValue;

            if (fiveSecondLength > TickSize)
            {
                // First five-second mark: from 23.4 s, rawXValue is 2, the label is 25s, and the
                // distance is 2,000 − 400 = 1,600 ms.
                long rawXValue = 5 - timeSpan.Seconds % 5;
                long rawShowValue = timeSpan.Seconds + rawXValue;
                double transposedXValue = (rawXValue * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                int minuteValue = timeSpan.Minutes;
                // Days are folded into the hour count, so dividing by 24 yields the day prefix and
                // the remainder the hour. One day and 3 h gives 27 and the prefix "1d3:".
                valHour = timeSpan.Hours;
                if (timeSpan.Days >= 1L)
                {
                    valHour += 24L * timeSpan.Days;
                }
                double tempXValue = transposedXValue;

                while (tempXValue < FarLeftWidth)
                {
                    // Multiples of ten seconds are left to the ten-second layer.
                    if (rawShowValue % 10 != 0L)
                    {
                        String text = "";
                        if (valHour >= 24L)
                        {
                            text = text + (valHour / 24L).ToString() + "d";
                        }
                        if (valHour % 24L > 0L)
                        {
                            text = text + (valHour % 24L).ToString() + ":";
                        }
                        if (minuteValue > 0)
                        {
                            if (minuteValue >= 60)
                            {
                                text = text + (minuteValue / 60).ToString() + ":";
                            }
                            else
                            {
                                text = text + minuteValue.ToString() + "m";
                            }
                        }
                        text = text + rawShowValue.ToString() + "s";
                        DrawTick(tempXValue, text);
                    }

                    // Seconds wrap at 60 into the minute, and minutes wrap at 60 into the hour,
                    // before the next label is built.
                    rawShowValue += 5;
                    if (rawShowValue >= 60)
                    {
                        rawShowValue -= 60;
                        minuteValue += 1;
                    }
                    if (minuteValue >= 60)
                    {
                        minuteValue %= 60;
                        valHour += 1;
                    }
                    tempXValue += fiveSecondLength;
                }

                tickLevel += 90;
            }

            if (tenSecondLength > TickSize)
            {
                long rawXValue = 10 - timeSpan.Seconds % 10;
                long rawShowValue = timeSpan.Seconds + rawXValue;
                double transposedXValue = (rawXValue * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                int minuteValue = timeSpan.Minutes;
                valHour = timeSpan.Hours;
                if (timeSpan.Days >= 1L)
                {
                    valHour += 24L * timeSpan.Days;
                }
                double tempXValue = transposedXValue;

                while (tempXValue < FarLeftWidth)
                {
                    // Skips whole-minute positions, both the initial 60 and the wrapped 0, because
                    // the closing loop labels them.
                    if (rawShowValue % 60 != 0L)
                    {
                        String text = "";
                        if (valHour >= 24L)
                        {
                            text = text + (valHour / 24L).ToString() + "d";
                        }
                        if (valHour % 24L > 0L)
                        {
                            text = text + (valHour % 24L).ToString() + ":";
                        }
                        if (minuteValue > 0)
                        {
                            text = text + minuteValue.ToString() + "m";
                        }
                        text = text + rawShowValue.ToString() + "s";
                        DrawTick(tempXValue, text);
                    }
                    rawShowValue += 10;
                    if (rawShowValue >= 60)
                    {
                        rawShowValue -= 60;
                        minuteValue += 1;
                    }
                    if (minuteValue >= 60)
                    {
                        minuteValue %= 60;
                        valHour += 1;
                    }
                    tempXValue += tenSecondLength;
                }
                tickLevel += 90;
            }
            if (minuteLength > TickSize)
            {
                double startPos;
                int tempMinute = timeSpan.Minutes;
                valHour = timeSpan.Hours;
                if (timeSpan.Days >= 1L)
                {
                    valHour += 24L * timeSpan.Days;
                }
                // Marks the half-minute point, labelled "30s", beside the coming whole minute,
                // using the same before-or-after choice as the half-second layer in DrawSeconds.
                if (nextMinutePos > 0.5 * minuteLength)
                {
                    startPos = nextMinutePos - 0.5 * minuteLength;
                }
                else
                {
                    startPos = nextMinutePos + 0.5 * minuteLength;
                    tempMinute += 1;
                }
                double tempXValue = startPos;
                while (tempXValue < FarLeftWidth)
                {
                    String text = "";
                    // Carries minutes over 60 into valHour before the label is formatted.
                    if (tempMinute >= 60)
                    {
                        valHour += tempMinute / 60;
                        tempMinute %= 60;
                    }
                    if (valHour >= 24L)
                    {
                        text = text + (valHour / 24L).ToString() + "d";
                    }
                    if (valHour % 24L > 0L)
                    {
                        text = text + (valHour % 24L).ToString() + ":";
                    }
                    if (tempMinute > 0)
                    {
                        text = text + tempMinute.ToString() + "m";
                    }
                    text = text + 30.ToString() + "s";
                    DrawTick(tempXValue, text);

                    tempMinute += 1;
                    tempXValue += minuteLength;
                }
                tickLevel += 90;
            }

            // Closing loop over whole minutes, starting one minute after Offset and skipping
            // multiples of ten. valHour 2 with minute 7 gives "2:7m".
            cursorMinuteValue = timeSpan.Minutes + 1;
            valHour = timeSpan.Hours;
            if (timeSpan.Days >= 1L)
            {
                valHour += 24L * timeSpan.Days;
            }
            double startpos = nextMinutePos;
            while (startpos < FarLeftWidth)
            {
                if (cursorMinuteValue % 10L != 0L)
                {
                    String text = "";
                    if (valHour > 0L)
                    {
                        if (valHour >= 24L)
                        {
                            text = text + (valHour / 24L).ToString() + "d";
                        }
                        if (valHour % 24L > 0L)
                        {
                            text = text + (valHour % 24L).ToString() + ":";
                        }
                    }
                    text = text + cursorMinuteValue.ToString() + "m";
                    DrawTick(startpos, text);
                }
                cursorMinuteValue += 1L;
                // Minutes wrap at 60 and carry into the hour prefix.
                if (cursorMinuteValue >= 60L)
                {
                    cursorMinuteValue -= 60L;
                    valHour += 1L;
                }
                startpos += minuteLength;
            }
            tickLevel += 90;
        }

        //1h <= label <= 24h
        private void DrawHours()
        {
            double FarLeftWidth = ruler.ActualWidth;
            var timeSpan = GetTimeSpan();

            // Pixel spacings for 1 h, 10 min and 5 min.
            double hourLength = Hour / TimeUnitsPerPixel;
            double tenMinuteLength = hourLength / 6;
            double fiveMinuteLength = tenMinuteLength / 2;
            // Milliseconds to the next whole hour. For 0:45:30 that is 3,600,000 − 2,700,000 −
            // 30,000 = 870,000 ms.
            double nextHourPos = (Hour - (long)(timeSpan.Minutes * Minute) - timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
            long cursorHourValue;

            if (fiveMinuteLength > TickSize)
            {
                // From minute 45 the first five-minute mark is 50m. It is skipped as a multiple of
                // ten, so 55m is the first drawn here.
                long rawXValue = 5 - timeSpan.Minutes % 5;
                long rawShowValue = timeSpan.Minutes + rawXValue;
                // Seconds and milliseconds are subtracted so the mark lands exactly on the minute
                // boundary.
                double transposedXValue = (rawXValue * Minute - (long)timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                int hourValue = timeSpan.Hours;
                if (timeSpan.Days >= 1)
                {
                    hourValue += 24 * timeSpan.Days;
                }
                double tempXValue = transposedXValue;
                while (tempXValue < FarLeftWidth)
                {
                    if (rawShowValue % 10L != 0L)
                    {
                        string text = "";
                        // The hour prefix appears only when nonzero, with whole days split off as
                        // "Nd".
                        if (hourValue > 0)
                        {
                            if (hourValue >= 24)
                            {
                                text = text + (hourValue / 24).ToString() + "d";
                            }
                            if (hourValue % 24 > 0)
                            {
                                text = text + (hourValue % 24).ToString() + ":";
                            }
                        }
                        text = text + rawShowValue.ToString() + "m";
                        DrawTick(tempXValue, text);
                    }
                    rawShowValue += 5L;
                    if (rawShowValue >= 60L)
                    {
                        rawShowValue -= 60L;
                        hourValue += 1;
                    }
                    tempXValue += fiveMinuteLength;
                }
                tickLevel += 90;
            }

            if (tenMinuteLength > TickSize)
            {
                long rawXValue = 10 - timeSpan.Minutes % 10;
                long rawShowValue = timeSpan.Minutes + rawXValue;
                double transposedXValue = (rawXValue * Minute - (long)timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                int hourValue = timeSpan.Hours;
                if (timeSpan.Days >= 1)
                {
                    hourValue += 24 * timeSpan.Days;
                }
                double tempXValue = transposedXValue;
                while (tempXValue < FarLeftWidth)
                {
                    // Skips hour boundaries, both the initial 60 and the wrapped 0, because they
                    // are labelled by the whole-hour loop.
                    if (rawShowValue % 60L != 0L)
                    {
                        string text = "";
                        if (hourValue > 0)
                        {
                            if (hourValue >= 24)
                            {
                                text = text + (hourValue / 24).ToString() + "d";
                            }
                            if (hourValue % 24 > 0)
                            {
                                text = text + (hourValue % 24).ToString() + ":";
                            }
                        }
                        text = text + rawShowValue.ToString() + "m";
                        DrawTick(tempXValue, text);
                    }
                    rawShowValue += 10L;
                    if (rawShowValue >= 60L)
                    {
                        rawShowValue -= 60L;
                        hourValue += 1;
                    }
                    tempXValue += tenMinuteLength;
                }
                tickLevel += 90;
            }
            if (hourLength > TickSize)
            {
                double startPos;
                int tempHour = timeSpan.Hours;
                if (timeSpan.Days >= 1)
                {
                    tempHour += 24 * timeSpan.Days;
                }
                // Half-hour marks labelled "30m", placed before or after the coming hour the same
                // way as the other half-unit layers.
                if (nextHourPos > 0.5 * hourLength)
                {
                    startPos = nextHourPos - 0.5 * hourLength;
                }
                else
                {
                    startPos = nextHourPos + 0.5 * hourLength;
                    tempHour += 1;
                }
                double tempXValue = startPos;
                while (tempXValue < FarLeftWidth)
                {
                    String text = "";
                    if (tempHour > 0)
                    {
                        if (tempHour >= 24)
                        {
                            text = text + (tempHour / 24).ToString() + "d";
                        }
                        if (tempHour % 24 > 0)
                        {
                            text = text + (tempHour % 24).ToString() + ":";
                        }
                    }
                    text = text + 30.ToString() + "m";
                    DrawTick(tempXValue, text);

                    tempHour += 1;
                    tempXValue += hourLength;
                }
                tickLevel += 90;
            }

            // Whole hours from the next one, with days folded in. Day boundaries (multiples of 24)
            // are skipped, and 27 is labelled "1d3:".
            cursorHourValue = timeSpan.Hours + 1;
            if (timeSpan.Days >= 1)
            {
                cursorHourValue += 24L * timeSpan.Days;
            }
            double startpos = nextHourPos;
            while (startpos < FarLeftWidth)
            {
                if (cursorHourValue % 24L != 0L)
                {
                    String text = "";
                    if (cursorHourValue >= 24L)
                    {
                        text = text + (cursorHourValue / 24L).ToString() + "d";
                    }
                    if (cursorHourValue % 24L > 0L)
                    {
                        text = text + (cursorHourValue % 24L).ToString() + ":";
                    }
                    DrawTick(startpos, text);
                }
                cursorHourValue += 1L;
                startpos += hourLength;
            }
            tickLevel += 90;
        }

        //24h <= label <= 7d  
        private void DrawDays()
        {
            double FarLeftWidth = ruler.ActualWidth;
            var timeSpan = GetTimeSpan();

            // Pixel spacings for a day, a week, six hours and two hours.
            double dayLength = Day / TimeUnitsPerPixel;
            double weekLength = dayLength * 7;
            double sixHourLength = dayLength / 4;
            double twoHourLength = dayLength / 12;

            if (twoHourLength > TickSize)
            {
                // Two-hour marks start at the next even hour. From hour 5 the first value is 6,
                // which is skipped as a multiple of six, and then "8:" follows, prefixed with "Nd"
                // when days are nonzero.
                long rawXValue = 2 - timeSpan.Hours % 2;
                long rawShowValue = timeSpan.Hours + rawXValue;
                double transposedXValue = (rawXValue * Hour - (long)timeSpan.Minutes * Minute - (long)timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                int dayValue = timeSpan.Days;
                double tempXValue = transposedXValue;
                while (tempXValue < FarLeftWidth)
                {
                    if (rawShowValue % 6L != 0L)
                    {
                        String text = "";
                        if (dayValue > 0)
                        {
                            text = text + dayValue.ToString() + "d";
                        }
                        if (rawShowValue % 24L > 0L)
                        {
                            text = text + rawShowValue.ToString() + ":";
                        }
                        DrawTick(tempXValue, text);
                    }
                    rawShowValue += 2L;
                    if (rawShowValue >= 24L)
                    {
                        rawShowValue -= 24L;
                        dayValue += 1;
                    }
                    tempXValue += twoHourLength;
                }
                tickLevel += 90;
            }
            if (sixHourLength > TickSize)
            {
                // Six-hour marks start at the next multiple of six. Day boundaries are skipped
                // because the day layer labels them.
                long rawXValue = 6 - timeSpan.Hours % 6;
                long rawShowValue = timeSpan.Hours + rawXValue;
                double transposedXValue = (rawXValue * Hour - (long)timeSpan.Minutes * Minute - (long)timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                long dayValue = timeSpan.Days;
                double tempXValue = transposedXValue;
                while (tempXValue < FarLeftWidth)
                {
                    if (rawShowValue % 24L != 0L)
                    {
                        String text = "";
                        if (dayValue > 0L)
                        {
                            text = text + dayValue.ToString() + "d";
                        }
                        if (rawShowValue % 24L > 0L)
                        {
                            text = text + rawShowValue.ToString() + ":";
                        }
                        DrawTick(tempXValue, text);
                    }
                    rawShowValue += 6L;
                    if (rawShowValue >= 24L)
                    {
                        rawShowValue -= 24L;
                        dayValue += 1L;
                    }
                    tempXValue += sixHourLength;
                }
                tickLevel += 90;
            }
            // Day marks start at the next whole day and are labelled "Nd". Multiples of seven are
            // skipped because the week loop marks them.
            if (dayLength > TickSize)
            {
                long dayShowValue = timeSpan.Days + 1L;
                double dayPos = (Day - (long)timeSpan.Hours * Hour - (long)timeSpan.Minutes * Minute - (long)timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
                while (dayPos < FarLeftWidth)
                {
                    if (dayShowValue % 7L != 0L)
                    {
                        String text2 = dayShowValue.ToString() + "d";
                        DrawTick(dayPos, text2);
                    }
                    dayShowValue += 1L;
                    dayPos += dayLength;
                }
                tickLevel += 90;
            }
            // The weight is raised to at least 120 before the week marks are drawn.
            if (tickLevel < 120)
            {
                tickLevel = 120;
            }
            // Days to the next multiple of seven, plus the count for that mark. From day 10 the
            // mark falls 4 days ahead at day 14, with count 10 / 7 + 1 = 2, labelled "2R".
            long weekXValue = 7L - (long)timeSpan.Days % 7L;
            long weekValue = timeSpan.Days / 7 + 1L;
            double weekPos = (weekXValue * Day - (long)timeSpan.Hours * Hour - (long)timeSpan.Minutes * Minute - (long)timeSpan.Seconds * Second - timeSpan.Milliseconds) / TimeUnitsPerPixel;
            while (weekPos < FarLeftWidth)
            {
                string vv = weekValue.ToString() + "R";
                DrawTick(weekPos, vv);
                weekValue += 1L;
                weekPos += weekLength;
            }
            tickLevel += 30;
        }

        /// <summary>
        /// Adds one vertical line at x = hoFile, rising from the bottom edge, and a label centred
        /// above it. Both are styled from the current tickLevel.
        /// </summary>
        private void DrawTick(double hoFile, string textA)
        {
            if (ruler == null) { return; }

            // tickLevel capped at 100. It sets the line length (20 pixels per unit) and lifts the
            // label (2 pixels per unit).
            double tempOpacity = tickLevel;
            double tempAppropriate = 1.0;

            if (tempOpacity > 100.0)
            {
                tempOpacity = 100.0;
            }
            // Stroke width stays 1 up to level 80, then becomes level / 100, capped at 2. Level
            // 170 gives 1.7, and 260 gives 2.
            if (tickLevel > 80)
            {
                tempAppropriate = tickLevel * 0.01;
            }
            if (tempAppropriate > 2.0)
            {
                tempAppropriate = 2.0;
            }
            // The grey level falls by 50 per unit and is floored at 55. At the starting level of
            // 80 the raw value is −3,745, so the floor applies.
            int tempColor = 255 - 50 * tickLevel;
            if (tempColor < 55)
            {
                tempColor = 55;
            }
            Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)tempColor, (byte)tempColor, (byte)tempColor));

            var tempA1 = new Line()
            {
                Stroke = brush,
                StrokeThickness = tempAppropriate,
                X1 = hoFile,
                Y1 = this.Height,
                X2 = hoFile,
                Y2 = this.Height - 20.0 * tempOpacity
            };

            this.ruler.Children.Add(tempA1);

            if (tickLevel > 40)
            {
                var tempA2 = new TextBlock()
                {
                    Text = textA,
                    FontSize = (double)Ruler.Scale(10),
                    Foreground = brush
                };

                // Measured with width 300 and unbounded height, so DesiredSize is known for
                // centring before layout runs.
                tempA2.Measure(new System.Windows.Size(300, double.PositiveInfinity));

                // Centres the label horizontally on the tick and raises it from the bottom edge in
                // proportion to the capped level.
                Canvas.SetLeft(tempA2, hoFile - tempA2.DesiredSize.Width / 2.0);
                Canvas.SetBottom(tempA2, 2.0 * tempOpacity);

                this.ruler.Children.Add(tempA2);
            }
        }
    }
}

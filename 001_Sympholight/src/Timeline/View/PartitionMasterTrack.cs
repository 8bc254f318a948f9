/*
 * Edits a timeline's master track: an ordered chain of sections, each ending at a stop in the
 * parallel stopPositions list, plus free-standing exclusive stops for loop start, loop end and
 * markers. Times are long time units that convert to pixels through TimeUnitsPerPixel, and the
 * MasterLayer canvas is shifted left by Offset, so pointer positions read from it are absolute
 * times. Each edit redraws by rebuilding the canvas in UpdateStopPosition; removals, drags and
 * added exclusive stops are reported to ParentTimeline, which must be set first. A left press on a
 * stop starts a drag that snaps to a snapshot of the timeline's stop positions and scrolls through
 * a shared timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sympholight.Timeline.View
{
    public partial class PartitionMasterTrack
    {
        /// <summary>
        /// Fixed per track instance, so AddLoopStart and AddLoopEnd find and move their existing
        /// stop by id instead of adding a second one.
        /// </summary>
        private readonly Guid LoopStartGuid = Guid.NewGuid();
        private readonly Guid LoopEndGuid = Guid.NewGuid();
        /// <summary>
        /// Stops not bound to a section (loop bounds and markers); they are looked up by id or by
        /// distance from a time.
        /// </summary>
        private readonly ObservableCollection<ExclusiveStopPosition> exclusiveStops;

        /// <summary>
        /// Kept in step with stopPositions: section i ends at stop i and starts at stop i-1, since
        /// AddSection, RemoveSection and OnUsingTracks add, remove or clear both lists together.
        /// </summary>
        private readonly ObservableCollection<Section> sections;

        /// <summary>
        /// Drag state set on each mouse press: the section under the pointer, the grabbed exclusive
        /// stop, and the grabbed section stop's index, -1 when none.
        /// </summary>
        private Section dragSection;
        private ExclusiveStopPosition dragStop;
        private int dragStopIndex = -1;
        /// <summary>
        /// Snapshot of the timeline's stop positions read by the snap helpers; filled on a drag
        /// press and when snapping, null before that.
        /// </summary>
        private List<long> existingStopPositions;
        private MouseOp mouseOp = MouseOp.None;

        private TimeLine parentTimeline;

        /// <summary>
        /// Snap window in pixels; multiplied by the scale it gives time units, e.g. 5 px at 10
        /// units per pixel is a window of ±50.
        /// </summary>
        public int SnapPrecision = 5;
        private Section selectedSection;
        private readonly ObservableCollection<StopPosition> stopPositions;

        public PartitionMasterTrack()
        {
            this.InitializeComponent();
            this.sections = new ObservableCollection<Section>();
            this.stopPositions = new ObservableCollection<StopPosition>();
            this.exclusiveStops = new ObservableCollection<ExclusiveStopPosition>();

            // The timer is static, so every track instance shares it and each constructed track
            // adds its own Tick handler.
            MouseTimer.Tick += this.MouseTimerTick;
            // 50000 ticks of 100 ns each give 5 ms between edge-scroll checks during a drag.
            MouseTimer.Interval = new TimeSpan(50000L);
        }

        /// <summary>
        /// Backs TimeUnitsPerPixel; a change pushes the new scale into each stop and redraws.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
                                                                                           "Scale",
                                                                                           typeof(double),
                                                                                           typeof(PartitionMasterTrack),
                                                                                           new FrameworkPropertyMetadata(
                                                                                                   HandleScaleChanged));

        /// <summary>
        /// Shares the offset property with TimelineBaseTrack but adds this track's own callback,
        /// which shifts the canvas.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = TimelineBaseTrack.OffsetProperty.AddOwner(
                                                                                                          typeof(PartitionMasterTrack),
                                                                                                          new FrameworkPropertyMetadata(
                                                                                                                  HandleOffsetChanged));

        public static readonly DependencyProperty SectionsProperty = DependencyProperty.Register(
                                                                                               "Sections",
                                                                                               typeof(ObservableCollection<Section>),
                                                                                               typeof(PartitionMasterTrack));

        private static readonly DispatcherTimer MouseTimer = new DispatcherTimer();

        public double TimeUnitsPerPixel
        {
            get => (double)this.GetValue(ScaleProperty);
            set => this.SetValue(ScaleProperty, value);
        }

        public long Offset
        {
            get => (long)this.GetValue(OffsetProperty);
            set => this.SetValue(OffsetProperty, value);
        }

        private static void HandleScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var track = (PartitionMasterTrack)d;
            track.ScaleChanged();
        }

        protected static void HandleOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var track = (PartitionMasterTrack)d;
            track.OffsetChanged();
        }

        internal TimeLine ParentTimeline
        {
            get => this.parentTimeline;
            set => this.parentTimeline = value;
        }

        internal Section SelectedSection
        {
            get => this.selectedSection;
            private set => this.selectedSection = value;
        }

        internal ObservableCollection<StopPosition> StopPositions => this.stopPositions;

        /// <summary>
        /// LineHeight is set through the StopPosition type rather than an instance, so it holds the
        /// layer height of whichever track applied its template last.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            StopPosition.LineHeight = this.MasterTrackLayer.Height;

            this.MouseDoubleClick += this.PartitionMasterTrackMouseDoubleClick;
        }

        /// <summary>
        ///     Gibt an, ob der Loop radierbar ist
        /// </summary>
        /// <returns></returns>
        public bool CanResetLoop()
        {
            // True when either loop stop exists, both found through the fixed loop ids.
            return this.GetStopByName(this.LoopStartGuid) != null || this.GetStopByName(this.LoopEndGuid) != null;
        }

        public void RemoveLoopStops()
        {
            //Timeline vorher einfangen, da wir sonst zu früh rufen!
            this.ParentTimeline.HandleAffectingItem();

            var loopStart = this.GetStopByName(this.LoopStartGuid);
            if (loopStart != null)
            {
                this.exclusiveStops.Remove(loopStart);
                this.ParentTimeline.HandleRemoveItem(loopStart);
            }

            var loopEnd = this.GetStopByName(this.LoopEndGuid);
            if (loopEnd != null)
            {
                this.exclusiveStops.Remove(loopEnd);
                this.ParentTimeline.HandleRemoveItem(loopEnd);
            }

            // Raised once, after both loop stops are gone.
            this.ParentTimeline.HandleSectionChanged();
        }

        public Section GetSection(int index)
        {
            // Out-of-range indexes, including -1, give null instead of throwing.
            if (index >= 0 && index < this.sections.Count)
            {
                return this.sections[index];
            }

            return null;
        }

        /// <summary>
        ///     during a drag, scroll timeline if we are at its border
        /// </summary>
        protected void MouseTimerTick(object sender, EventArgs e)
        {
            // The pointer is read against MasterLayer, which is already shifted by Offset, so this
            // is an absolute time.
            var newPosition = (long)Math.Round((Mouse.GetPosition(this.MasterLayer).X) * this.TimeUnitsPerPixel);

            var scrollOffset = TimelineHelper.GetScrollDelta(newPosition, this.ActualWidth);
            // Scrolls only when TimelineHelper reports a delta and the new offset stays at or
            // above 0; the drag then continues at the pointer time plus that delta, so the stop
            // keeps pace with the scroll.
            if (scrollOffset != 0 && this.Offset + scrollOffset >= 0)
            {
                this.Offset += scrollOffset;
                this.HandleDrag(newPosition + scrollOffset);
            }
        }

        internal void OnUsingTracks()
        {
            // Clears stops, markers and sections together so the index pairing holds; the drag
            // fields keep their values.
            this.StopPositions.Clear();
            this.exclusiveStops.Clear();
            this.sections.Clear();
            this.SelectedSection = null;

            // With the collections empty, the redraw just empties the canvas.
            this.UpdateStopPosition();
        }

        /// <summary>
        /// True only when the press hit a section but no section stop; a grabbed stop takes
        /// precedence.
        /// </summary>
        internal bool Selected()
        {
            if (this.dragStopIndex < 0)
            {
                return this.dragSection != null;
            }

            return false;
        }

        internal void RemoveSection()
        {
            // When only a section was hit, its index stands for the stop to remove, since section
            // i ends at stop i.
            if (this.dragSection != null && this.dragStopIndex < 0)
            {
                var sectionindex = this.sections.IndexOf(this.dragSection);
                this.dragStopIndex = sectionindex;
            }

            if (this.dragStopIndex >= 0)
            {
                this.ParentTimeline.HandleAffectingItem();

                var sectionIndex = this.dragStopIndex;

                var removeSection = this.sections[sectionIndex];

                //die folgende Section muss den Stop von removeSection übernehmen
                if (sectionIndex + 1 < this.StopPositions.Count)
                {
                    // Stop and section counts match, so bounding the index by stopPositions also
                    // bounds sections; the last section has no follower to extend.
                    var nextSection = this.sections[sectionIndex + 1];
                    nextSection.ExtendLeft(removeSection);
                    this.ParentTimeline.ManageAndUpdateStops(nextSection);
                }

                //entfernen
                this.sections.Remove(removeSection);
                // Removes the stop at the same index, so the removed section's end stop goes with
                // it and the pairing stays aligned.
                this.StopPositions.RemoveAt(sectionIndex);
                // Resetting the index and mode keeps a later mouse move from dragging whatever
                // stop now sits at that index.
                this.dragStopIndex = -1;
                this.mouseOp = MouseOp.None;

                this.UpdateStopPosition();

                // Order of timeline calls: refresh tracks, report the removed section, then signal
                // that sections changed.
                this.ParentTimeline.RefreshTracks();
                this.ParentTimeline.HandleRemoveItem(removeSection);
                this.ParentTimeline.HandleSectionChanged();
            }
        }

        internal void RemoveSelectedSection()
        {
            if (this.SelectedSection != null)
            {
                this.dragSection = this.SelectedSection;
                // Copies the selection into the drag fields, because RemoveSection works only from
                // those.
                this.dragStopIndex = this.sections.IndexOf(this.SelectedSection);
                this.RemoveSection();
            }
        }

        /// <summary>
        /// Section stops may lie from 0 to MaxShowLength inclusive; the loop and metronome checks
        /// below use the same range.
        /// </summary>
        internal bool IsStopPositionTimeValid(long position)
        {
            return position >= 0 && position <= TimeLine.MaxShowLength;
        }

        internal bool IsLoopPositionTimeValid(long position)
        {
            return position >= 0 && position <= TimeLine.MaxShowLength;
        }

        internal bool IsMetronomStopPositionTimeValid(long position)
        {
            return position >= 0 && position <= TimeLine.MaxShowLength;
        }

        internal bool IsExclusiveStopSelected()
        {
            return this.dragStop != null;
        }

        internal void RemoveSelectedExclusiveStop()
        {
            if (this.dragStop != null)
            {
                this.exclusiveStops.Remove(this.dragStop);
                this.ParentTimeline.HandleRemoveItem(this.dragStop);
            }

            this.UpdateStopPosition();
        }

        internal void RemoveExclusiveStop(ExclusiveStopPosition stop)
        {
            this.exclusiveStops.Remove(stop);
            this.ParentTimeline.HandleRemoveItem(stop);
            this.UpdateStopPosition();
        }

        internal bool IsExclusiveStopPositionTimeValid(long position)
        {
            // Unlike the other checks, 0 is excluded, so no marker can be placed at time 0.
            return position > 0 && position <= TimeLine.MaxShowLength;
        }

        internal void AddSection(long stopPosition, long length, string sectionName, bool loadFile, object jumpIn)
        {
            // Negative lengths are ignored without error.
            if (length < 0)
            {
                return;
            }

            // The new stop ends the section at stopPosition + length.
            var newStop = new StopPosition(stopPosition + length, this.TimeUnitsPerPixel, loadFile);
            // Adding is allowed when no existing section contains the end time or when length is
            // 0; otherwise it throws. The new section starts at the last stop in the list, or null
            // for the first, so sections are appended in call order.
            if (this.GetSection(newStop.Position) == null || length == 0)
            {
                //previous ist der vorherige Stop
                var section = this.StopPositions.Count > 0
                                      ? new Section(this.StopPositions.Last(), newStop, sectionName, jumpIn)
                                      : new Section(null, newStop, sectionName, jumpIn);
                // Section and stop are appended together to keep the index pairing.
                this.sections.Add(section);
                this.StopPositions.Add(newStop);
                this.UpdateStopPosition();
                return;
            }

            throw new InvalidOperationException("An Stop with the position already exists");
        }

        /// <summary>
        /// Returns the later of the last entry in stopPositions and the latest exclusive stop, or 0
        /// when both are empty; a last stop at 5000 and a marker at 7000 give 7000.
        /// </summary>
        internal long GetTimeLineEnd()
        {
            var stopEnd = 0L;
            var extraStopEnd = 0L;
            if (this.StopPositions.Count > 0)
            {
                stopEnd = this.StopPositions.Last().Position;
            }

            if (this.exclusiveStops.Count > 0)
            {
                foreach (var exclusiveStop in this.exclusiveStops)
                {
                    if (exclusiveStop.Position > extraStopEnd)
                    {
                        extraStopEnd = exclusiveStop.Position;
                    }
                }
            }

            return Math.Max(stopEnd, extraStopEnd);
        }

        internal ExclusiveStopPosition AddLoopStart(long position)
        {
            // Green for start, red for end; the fixed id makes a repeat call move the existing
            // stop.
            return this.AddExtraStop(position, "LoopStart", this.LoopStartGuid, Brushes.Green);
        }

        internal ExclusiveStopPosition AddLoopEnd(long position)
        {
            return this.AddExtraStop(position, "LoopEnd", this.LoopEndGuid, Brushes.Red);
        }

        /// <summary>
        ///     Adds a Stop without a Caption and it is used to determine if an effect needs to be cancelled
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        internal ExclusiveStopPosition AddSimpleStop(long position)
        {
            // Empty caption and a fresh id each call, so every call adds a new marker, which
            // UpdateExclusiveStop accepts even at position 0.
            return this.AddExtraStop(position, "", Guid.NewGuid(), Brushes.SteelBlue);
        }

        /// <summary>
        ///     Adds a stop with a specific caption
        /// </summary>
        /// <param name="position"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        internal ExclusiveStopPosition AddExtraStopModified(long position, string caption)
        {
            // Adds with an empty caption first, then sets the caption and redraws again after it
            // is set.
            var stop = this.AddSimpleStop(position);
            stop.Caption = caption;
            this.UpdateStopPosition();
            return stop;
        }

        internal ExclusiveStopPosition AddExtraStop(
                long position,
                string caption,
                Guid id,
                SolidColorBrush color)
        {
            // Snaps onto a section stop within the snap window; IsNearStopPosition never checks
            // the last stop.
            var snapID = this.IsNearStopPosition(position);
            if (snapID >= 0)
            {
                position = this.StopPositions[snapID].Position;
            }

            // Gives null when position is 0 or less and the caption is not empty; no stop is
            // created then.
            var theStop = this.UpdateExclusiveStop(position, caption, id, color);

            // Null-conditional, so stops can be added before the track has a parent timeline.
            this.ParentTimeline?.HandleAddItem(theStop);
            this.UpdateStopPosition();
            return theStop;
        }

        /// <summary>
        /// Section stops first, then exclusive stops in insertion order; the list is not sorted and
        /// may hold equal values.
        /// </summary>
        internal List<long> GetStopPositions()
        {
            var stopList = new List<long>();
            foreach (var thisStop in this.StopPositions)
            {
                stopList.Add(thisStop.Position);
            }

            foreach (var thisStop in this.exclusiveStops)
            {
                stopList.Add(thisStop.Position);
            }

            return stopList;
        }

        /// <summary>
        /// Passes the dragged stop or the clicked section on to the timeline
        /// </summary>
        private void Update()
        {
            // A grabbed exclusive stop takes precedence and leaves the section selection
            // unchanged.
            if (this.dragStop != null)
            {
                this.ParentTimeline.HandleStopDragEnded(this.dragStop);
                return;
            }


            //earlier the logic expected the selction to change or swapped. this lead to the selected section not being touched
            //instead we now set it explitly every time
            var lastSect = this.dragSection;
            // dragSection is null when the press hit no section, which clears the selection.
            if (this.SelectedSection != lastSect)
            {
                this.SelectedSection = lastSect;
            }

            //And now raise the selection that we can live
            this.ParentTimeline.HandleStopDragEnded(this.SelectedSection);
        }

        internal void HandleSnapping(long newPosition)
        {
            //only when no stop is near the position
            if (this.IsNearStopPosition(newPosition) < 0)
            {
                // Reached only when no section stop lies within the window of the position.
                this.existingStopPositions = this.ParentTimeline.GetStopPositions(false);
                // Window of ±SnapPrecision pixels in time units, e.g. 5 px at 20 units per pixel
                // is ±100.
                var snapTime = this.SnapPrecision * this.TimeUnitsPerPixel;
                var lowerLimit = newPosition - snapTime;
                var higherLimit = newPosition + snapTime;

                //durchlaufe alle Existierenden CuePositionen
                foreach (var positionElement in this.existingStopPositions)
                {
                    //kleiner als die obere aber größer als die untere grenze (im Fenster)
                    if (lowerLimit <= positionElement && positionElement <= higherLimit)
                    {
                        // Takes the first listed position inside the window, not the nearest; with
                        // ±100, a click at 1030 with 1000 in the list becomes 1000.
                        newPosition = positionElement;

                        break;
                    }
                }

                //und jetzt spreche alle Timelines mit einer liste an vorhandenen cue-positionen an!
                this.ParentTimeline.HandleStopDrag(newPosition);
            }
        }

        private ExclusiveStopPosition UpdateExclusiveStop(long position, string caption, Guid id, SolidColorBrush color)
        {
            ExclusiveStopPosition returnStop = null;
            // A stop is created or moved when the position is above 0 or the caption is empty;
            // otherwise the result is null.
            if (position > 0 || string.IsNullOrEmpty(caption))
            {
                foreach (var exclusiveStop in this.exclusiveStops)
                {
                    // An existing stop with the same id is moved and recoloured rather than
                    // duplicated.
                    if (exclusiveStop.StopID == id)
                    {
                        returnStop = exclusiveStop;
                        returnStop.Position = position;
                        returnStop.SetBrush(color);
                        break;
                    }
                }

                if (returnStop == null)
                {
                    returnStop = new ExclusiveStopPosition(position, this.TimeUnitsPerPixel, caption, id);
                    returnStop.SetBrush(color);
                    this.exclusiveStops.Add(returnStop);
                }
            }

            return returnStop;
        }

        private ExclusiveStopPosition GetStopByName(Guid id)
        {
            foreach (var stop in this.exclusiveStops)
            {
                if (stop.StopID == id)
                {
                    return stop;
                }
            }

            return null;
        }

        private void PartitionMasterTrackMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var position = this.GetMousePositionTimeParent(e);
            // Double clicks outside 0..MaxShowLength are ignored.
            if (position >= 0 && position <= TimeLine.MaxShowLength)
            {
                this.HandleSnapping(position);
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var position = this.GetMousePositionTimeParent(e);
            // The three hits are found independently, so one press can grab a stop and hit a
            // section at once.
            this.dragStopIndex = this.IsNearStopPosition(position);
            this.dragStop = this.IsNearExclusiveStopPosition(position);
            this.dragSection = this.GetSection(position);

            var startPos = 0L;
            // startPos is the grabbed stop's time, a section stop before an exclusive one; it
            // stays 0 when nothing was grabbed.
            if (this.dragStopIndex >= 0)
            {
                startPos = this.StopPositions[this.dragStopIndex].Position;
            }
            else if (this.dragStop != null)
            {
                startPos = this.dragStop.Position;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                // Runs before the drag starts, so the timeline sees the selection or grabbed stop
                // on every left press.
                this.Update();

                // The test is startPos > 0, so a stop at time 0 is not dragged and the press
                // becomes a section selection.
                if (startPos > 0)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                    this.mouseOp = MouseOp.StopMove;
                    //beim verschieben zwischenspeichern (und später wieder einfügen
                    this.existingStopPositions = this.ParentTimeline.GetStopPositions(false);
                    // The grabbed stop's start time is dropped from the snapshot so snapping does
                    // not pull it back there; List.Remove drops only the first equal entry.
                    this.existingStopPositions.Remove(startPos);
                    this.ParentTimeline.HandleAffectingItem();
                    // Starts edge scrolling; MouseTimerTick keeps the drag going while the pointer
                    // rests at the border.
                    MouseTimer.Start();
                }
                else
                {
                    this.mouseOp = MouseOp.SectionSelect;
                }
            }

            if (e.ChangedButton == MouseButton.Right)
            {
                // A right press only selects; no drag or timer starts.
                this.mouseOp = MouseOp.SectionSelect;
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any button release ends the operation and restores the cursor, but only the left
            // button stops scrolling, drops the grabbed stop and releases capture.
            this.mouseOp = MouseOp.None;
            Mouse.OverrideCursor = null;
            if (e.ChangedButton == MouseButton.Left)
            {
                MouseTimer.Stop();
                this.dragStopIndex = -1;
                // dragSection is kept, so CanDeleteStop and RemoveSection still see the last hit
                // section after release.
                this.dragStop = null;
                this.MasterLayer.ReleaseMouseCapture();

                this.ParentTimeline.HandleSectionChanged();
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var position = this.GetMousePositionTimeParent(e);

            switch (this.mouseOp)
            {
                case MouseOp.None:
                    // While idle, hover detection reuses the drag fields to decide whether to show
                    // the resize cursor.
                    this.dragStopIndex = this.IsNearStopPosition(position);
                    this.dragStop = this.IsNearExclusiveStopPosition(position);

                    Mouse.OverrideCursor = this.dragStopIndex >= 0 || this.dragStop != null ? Cursors.SizeWE : null;
                    break;
                case MouseOp.StopMove:
                    // SectionSelect has no case, so only a stop drag reacts to movement.
                    if (this.dragStopIndex >= 0 || this.dragStop != null)
                    {
                        //schaue ob der cursor verfügbar ist
                        if (Mouse.Capture(this.MasterLayer))
                        {
                            // Capture is requested on each move and the drag proceeds only when it
                            // succeeds; while captured, moves outside the layer still arrive here.
                            this.HandleDrag(position);
                        }
                    }

                    break;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;

            // Stops edge scrolling when the pointer leaves the track.
            MouseTimer.Stop();
        }

        private void OffsetChanged()
        {
            var canvasUnitsPerSecs = this.TimeUnitsPerPixel;
            // Converts the time offset to pixels and shifts the layer left: Offset 3000 at 10
            // units per pixel puts it at -300.
            var left = -this.Offset / canvasUnitsPerSecs;

            Canvas.SetLeft(this.MasterLayer, left);
        }

        private void ScaleChanged()
        {
            var canvasUnitsPerSecs = this.TimeUnitsPerPixel;

            foreach (var sp in this.StopPositions)
            {
                // Sections receive the new scale in UpdateStopPosition, so only the stops are set
                // here.
                sp.TimeUnitsPerPixel = canvasUnitsPerSecs;
            }

            foreach (var sp in this.exclusiveStops)
            {
                sp.TimeUnitsPerPixel = canvasUnitsPerSecs;
            }

            this.UpdateStopPosition();
        }

        private void UpdateStopPosition()
        {
            var timeUnitsPerPixel = this.TimeUnitsPerPixel;

            // The canvas is rebuilt from scratch on each call; children go in as sections, then
            // section stops, then exclusive stops, so later ones draw on top.
            this.MasterLayer.Children.Clear();

            var offset = -this.Offset / timeUnitsPerPixel;

            foreach (var sec in this.sections)
            {
                sec.TimeUnitsPerPixel = timeUnitsPerPixel;
                this.MasterLayer.Children.Add(sec);
                sec.SetXPosition();
            }

            foreach (var thisStopPos in this.StopPositions)
            {
                var newChild = thisStopPos.GetFramework();
                this.MasterLayer.Children.Add(newChild);
                thisStopPos.UpdateDrawing();
            }

            foreach (var thisStopPos in this.exclusiveStops)
            {
                var newChild = thisStopPos.GetFramework();
                this.MasterLayer.Children.Add(newChild);
                thisStopPos.UpdateDrawing();
            }

            Canvas.SetLeft(this.MasterLayer, offset);
        }

        private long GetMousePositionTimeParent(MouseEventArgs e)
        {
            // Pixel X within the shifted layer times units per pixel, rounded: 120 px at 10 units
            // per pixel gives 1200.
            return (long)Math.Round(e.GetPosition(this.MasterLayer).X * this.TimeUnitsPerPixel);
        }

        private int IsNearStopPosition(double position)
        {
            var count = this.StopPositions.Count;

            // Scans from the second-to-last stop down to 0, so the last stop is never reported and
            // fewer than two stops always give -1; when windows overlap the higher index wins.
            var ofsetPos = count - 2;
            var snapTime = this.SnapPrecision * this.TimeUnitsPerPixel;
            var lowerLimit = position - snapTime;
            var higherLimit = position + snapTime;

            for (var index = ofsetPos; index >= 0; index -= 1)
            {
                var timePosition = this.StopPositions[index].Position;

                if (lowerLimit <= timePosition && timePosition <= higherLimit)
                {
                    return index;
                }
            }

            return -1;
        }

        private ExclusiveStopPosition IsNearExclusiveStopPosition(double position)
        {
            var snapTime = this.SnapPrecision * this.TimeUnitsPerPixel;
            var lowerLimit = position - snapTime;
            var higherLimit = position + snapTime;

            foreach (var exclusiveStop in this.exclusiveStops)
            {
                var timePosition = exclusiveStop.Position;

                if (lowerLimit <= timePosition && timePosition <= higherLimit)
                {
                    // Returns the first exclusive stop in list order inside the window.
                    return exclusiveStop;
                }
            }

            return null;
        }

        private Section GetSection(long position)
        {
            var count = this.sections.Count;

            for (var index = 0; index < count; index += 1)
            {
                // First section in list order whose Contains accepts the position.
                if (this.sections[index].Contains(position))
                {
                    return this.sections[index];
                }
            }

            return null;
        }

        /// <summary>
        /// A set dragStop wins over stopIndex: exclusive stops move alone, clamped to
        /// 0..MaxShowLength, and snap only when the position lies in range.
        /// </summary>
        private void HandleDrag(int stopIndex, long position, bool moveOtherStopsOnMove, bool moveOtherStops)
        {
            if (this.dragStop != null)
            {
                var length = position - this.dragStop.Position;
                if (position < 0)
                {
                    this.dragStop.Position = 0;
                }
                else if (position > TimeLine.MaxShowLength)
                {
                    this.dragStop.Position = TimeLine.MaxShowLength;
                }
                else
                {
                    length = this.SnapLength(length, this.dragStop);
                    this.dragStop.Position += length;
                }
            }
            else
            {
                if (stopIndex >= 0)
                {
                    var dragStop = this.StopPositions[stopIndex];

                    var length = position - dragStop.Position;

                    // Moving left, the stop may come no closer to the previous stop (or 0) than
                    // this section's MinimumLength: previous 1000, minimum 200, stop 1500, pointer
                    // 1100 give length -300, stopping at 1200.
                    if (length < 0)
                    {
                        long maxPos = 0;
                        if (stopIndex > 0)
                        {
                            maxPos = this.StopPositions[stopIndex - 1].Position;
                        }
                        maxPos += this.sections[stopIndex].MinimumLength;
                        if (position < maxPos)
                        {
                            length = maxPos - dragStop.Position;
                        }
                    }
                    else
                    {
                        // Moving right, the bound starts at MaxShowLength and is tightened below.
                        long maxPos = TimeLine.MaxShowLength;
                        // Mitführung?
                        if (moveOtherStopsOnMove)
                        {
                            var nextSectionIndex = stopIndex + 1;

                            if (nextSectionIndex < this.StopPositions.Count)
                            {
                                // Die Grenzen des folgenden Stop und die Länge der folgenden Section kennen wir
                                maxPos = this.StopPositions[nextSectionIndex].Position;
                                // Without Shift the stop must leave the next section its
                                // MinimumLength; with no next stop MaxShowLength stays the bound.
                                maxPos -= this.sections[nextSectionIndex].MinimumLength;
                            }
                            // No nexts - keep at end
                        }
                        else
                        {
                            // Ab hier sind alle Stops von dragStopIndex + 1 betroffen
                            // Die Längen der Sektionen ab dieser kennen wir!
                            for (var index = stopIndex + 1; index < this.sections.Count; index += 1)
                            {
                                // With Shift every later section moves along unchanged, so the
                                // bound drops by all their lengths; later sections of 300 and 500
                                // put it 800 below MaxShowLength.
                                maxPos -= this.sections[index].Length;
                            }
                        }

                        if (position > maxPos)
                        {
                            length = maxPos - dragStop.Position;
                        }
                    }

                    // Snapping may change the clamped length again, since it checks every stop
                    // from stopIndex on.
                    length = this.SnapLength(length, stopIndex);

                    if (moveOtherStopsOnMove)
                    {
                        // Gilt für Start mit motionpicture und mit musik
                        // Wenn ausgewählte position verschoben wird sollen andere mit
                        if (moveOtherStops)
                        {
                            // The timeline receives the stop's time before the move plus the
                            // delta, which is why the call precedes the Position change.
                            this.ParentTimeline.HandleStopDrag(this.StopPositions[stopIndex].Position, length);
                        }
                        this.StopPositions[stopIndex].Position += length;
                    }
                    else
                    {
                        // ab stopIndex bis zum letzten verschieben. Diesmal gegenrichtung
                        for (var index = stopIndex; index < this.StopPositions.Count; index += 1)
                        {
                            // With Shift the grabbed stop and all after it shift by the same
                            // length, so later section lengths are kept.
                            if (moveOtherStops)
                            {
                                this.ParentTimeline.HandleStopDrag(this.StopPositions[index].Position, length);
                            }
                            this.StopPositions[index].Position += length;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks every stop from stopIndex to the end at its moved time against the snapshot and
        /// returns the move that lands one of them on an existing position, or the requested length
        /// when none falls within the window.
        /// </summary>
        private long SnapLength(long length, int stopIndex)
        {
            var count = this.existingStopPositions.Count;
            var stopPositionsCount = this.StopPositions.Count;
            var snapTime = this.SnapPrecision * this.TimeUnitsPerPixel;
            // Starts just outside the window, so an in-window candidate can replace it.
            var lowerLimit = (long)snapTime + 1;
            var actualExistingPos = 0;

            for (var index = stopIndex; index < stopPositionsCount; index++)
            {
                var newPos = this.StopPositions[index].Position + length;
                // Large starting distances, so a side with no existing position never wins.
                long distance1 = 86400000, distance2 = 86400000;

                // The scan resumes where the previous stop's right neighbour was found, reading
                // the snapshot as ascending.
                for (var j = actualExistingPos; j < count; j++)
                {
                    var timePosition = this.existingStopPositions[j];

                    //find bestes Match
                    if (timePosition <= newPos)
                    {
                        distance1 = newPos - timePosition;
                    }
                    else
                    {
                        distance2 = timePosition - newPos;
                        actualExistingPos = j;

                        break;
                    }
                }

                if (distance2 > snapTime && distance1 > snapTime)
                {
                    continue;
                }

                //sind wir schneller?
                long position;

                // The candidate is the whole move from the stop's current time to the snapped
                // time, not a correction of length.
                if (distance1 < distance2)
                {
                    position = (newPos - distance1) - this.StopPositions[index].Position;
                }
                else
                {
                    // Window 50, stop at 1080, length 10, existing 1000 and 1100: distance1 90,
                    // distance2 10, so the candidate is 20 and the stop lands on 1100.
                    position = distance2 + newPos - this.StopPositions[index].Position;
                }

                // A candidate replaces the limit when its absolute value is below the current
                // limit.
                if (Math.Abs(position) < lowerLimit)
                {
                    lowerLimit = position;
                }
            }

            // The found move is used only when its size is under the window; otherwise the
            // requested length stays.
            if (Math.Abs(lowerLimit) < snapTime)
            {
                length = lowerLimit;
            }

            return length;
        }

        /// <summary>
        /// Finds the nearest snapshot positions below and above the target and moves onto the
        /// closer one if it lies within the window; ties go right.
        /// </summary>
        private long SnapLength(long length, StopPosition stopPosition)
        {
            var position = stopPosition.Position + length;

            // Without a snapshot the length is returned unchanged.
            if (this.existingStopPositions != null)
            {
                var count = this.existingStopPositions.Count;
                // With no lower neighbour the left distance is measured from 0.
                long closeLeft = 0;
                var closeRight = 86400000L;

                for (var index = 0; index < count; index += 1)
                {
                    var timePosition = this.existingStopPositions[index];

                    if (timePosition < position)
                    {
                        // Entries equal to the target match neither test. Target 1030, neighbours
                        // 1000 and 1200, window 50: the left distance 30 wins and the stop moves
                        // to 1000.
                        closeLeft = timePosition;
                    }
                    else if (timePosition > position)
                    {
                        closeRight = timePosition;

                        break;
                    }
                }

                var distanceLeft = position - closeLeft;
                var distanceRight = closeRight - position;
                if (distanceLeft < distanceRight)
                {
                    if (distanceLeft < this.SnapPrecision * this.TimeUnitsPerPixel)
                    {
                        length = closeLeft - stopPosition.Position;
                    }
                }
                else
                {
                    if (distanceRight < this.SnapPrecision * this.TimeUnitsPerPixel)
                    {
                        length = closeRight - stopPosition.Position;
                    }
                }
            }

            return length;
        }

        // The timeline control's calls on this track (TimeLine.xaml.cs), on the members above.
        internal void ClearSectionsAndMarkers()
        {
            this.OnUsingTracks();
        }

        internal void AddSegmentStop(long start, long length, string caption, bool skipPosition, object content)
        {
            this.AddSection(start, length, caption, skipPosition, content);
        }

        internal bool CanAddStop(long position)
        {
            // Valid time and not within the window of any section stop but the last.
            return this.IsStopPositionTimeValid(position) && this.IsNearStopPosition(position) < 0;
        }

        /// <summary>
        /// Asks the timeline for a new section ending at the position; the sections are drawn
        /// again from the show once it has the new cue.
        /// </summary>
        internal void AddSegmentStop(long position)
        {
            this.ParentTimeline?.CreateNewSection(position);
        }

        internal bool CanDeleteStop()
        {
            // Stays true after release when a section was hit, because dragSection is kept.
            return this.dragStopIndex >= 0 || this.dragSection != null;
        }

        internal void DeleteStop()
        {
            this.RemoveSection();
        }

        internal void DeleteSelectedSection()
        {
            this.RemoveSelectedSection();
        }

        internal bool CanMarkAsStart(long position)
        {
            return this.IsLoopPositionTimeValid(position);
        }

        internal ExclusiveStopPosition InsertStart(long position)
        {
            return this.AddLoopStart(position);
        }

        internal bool CanMarkAsStop(long position)
        {
            return this.IsLoopPositionTimeValid(position);
        }

        internal ExclusiveStopPosition InsertEnd(long position)
        {
            return this.AddLoopEnd(position);
        }

        internal bool CanInsertMarker(long position)
        {
            return this.IsExclusiveStopPositionTimeValid(position);
        }

        internal ExclusiveStopPosition AddMarker(long position)
        {
            return this.AddSimpleStop(position);
        }

        internal ExclusiveStopPosition InsertMarker(long position, string name)
        {
            return this.AddExtraStopModified(position, name);
        }

        internal bool CanDeleteMarker()
        {
            return this.IsExclusiveStopSelected();
        }

        internal void DeleteMarker()
        {
            this.RemoveSelectedExclusiveStop();
        }

        internal void DeleteMarker(ExclusiveStopPosition marker)
        {
            this.RemoveExclusiveStop(marker);
        }

        internal List<long> GetMagneticPositions()
        {
            return this.GetStopPositions();
        }

        internal long CalculateLength()
        {
            return this.GetTimeLineEnd();
        }

        /// <summary>
        /// Drags the grabbed stop; with Shift the stops after it move along, otherwise it moves
        /// between its neighbours.
        /// </summary>
        private void HandleDrag(long position)
        {
            // Shift not held sets moveOtherStopsOnMove; the timeline is notified on every drag
            // step.
            this.HandleDrag(this.dragStopIndex, position, (Keyboard.Modifiers & ModifierKeys.Shift) == 0, true);
        }

        /// <summary>
        /// None drives hover handling, StopMove a stop drag, and SectionSelect is set by right
        /// presses and by left presses that grab no stop.
        /// </summary>
        private enum MouseOp
        {
            None = 0,
            StopMove = 1,
            SectionSelect = 2
        }
    }
}

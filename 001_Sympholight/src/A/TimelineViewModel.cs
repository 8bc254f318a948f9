/*
 * Holds the timeline view's offset, zoom and chosen layout, and passes selection requests on to
 * the view's TimelineSelection. The constructor copies saved state into both its own fields and
 * the TimeLine view; with no state the fields keep offset 0 and scale 1 and the view is left as it
 * is. Offset and Scale read their values from the view but decide whether to raise PropertyChanged
 * by comparing with their own fields. Each Select method clears the selection, fills it in and
 * raises SelectionChanged once.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using static System.Math;

namespace A
{
    /// <summary>
    /// The state data of the timeline view.
    /// </summary>
    internal sealed class TimelineViewModel : INotifyPropertyChanged
    {
        private long offset = 0;
        private double scale = 1.0;
        private Layout selectedLayout;
        private TimeLine timelineView;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineViewModel"/> class.
        /// </summary>
        /// <param name="stateData">設定を保持するステートデータです。nullを指定した場合、既定値で初期化されます。</param>
        /// <param name="timelineView">The underlying TimelineView instance.</param>
        public TimelineViewModel(TimelineViewState stateData, TimeLine timelineView)
        {
            this.TimelineView = timelineView;

            if (stateData != null)
            {
                this.offset = stateData.Offset;
                this.TimelineView.Offset = this.offset;
                this.scale = stateData.TimeUnitsPerPixel;
                this.TimelineView.TimeUnitsPerPixel = this.scale;
                this.selectedLayout = stateData.SelectedLayout;
            }
        }

        public TimeLine TimelineView
        {
            get { return this.timelineView; }
            set { this.timelineView = value; }
        }

        /// <summary>
        /// Gets or sets the time offset (in time units) to view.
        /// </summary>
        public long Offset
        {
            get
            {
                return this.TimelineView.Offset;
            }

            set
            {
                // Notifies only when the value differs from the stored field, not from the view's
                // current offset.
                if (this.offset != value)
                {
                    this.offset = value;
                    this.OnPropertyChanged(MF.IQ(90863));
                }
            }
        }

        /// <summary>
        /// Gets or sets the zoom level (in time units per pixel).
        /// </summary>
        public double Scale
        {
            get
            {
                return this.TimelineView.TimeUnitsPerPixel;
            }

            set
            {
                // Differences within a fixed tolerance count as equal, so tiny floating-point
                // changes raise no notification.
                if (Abs(this.scale - value) > OF.iqe(47810))
                {
                    this.scale = value;
                    this.OnPropertyChanged(MF.IQ(95592));
                }
            }
        }

        /// <summary>
        /// Gets or sets the device layout selected by the user.
        /// </summary>
        public Layout SelectedLayout
        {
            get { return this.selectedLayout; }
            set { this.selectedLayout = value; }
        }

        public TimelineSelection Selection
        {
            get
            {
                return this.TimelineView.Selection;
            }
        }

        public IList<MenuItem> CreateTrackForGroupMenuItems
        {
            get
            {
                return this.TimelineView.CreateTrackForGroupMenuItems;
            }

            set
            {
                this.TimelineView.CreateTrackForGroupMenuItems = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void SelectKeyFrame(KeyFrameVM keyFrameVM)
        {
            // Clearing first means nothing from an earlier selection remains; the key frame's
            // parent layer must be an AnimationLayer or the cast throws.
            this.Selection.Clear();
            this.Selection.KeyFrame = ((IKeyContent)keyFrameVM).Key;
            this.Selection.Animation = (AnimationLayer)keyFrameVM.ParentTrack.Layer.Layer;
            // Raised once after every field is set, so listeners see the complete selection.
            this.Selection.RaiseSelectionChanged();
        }

        internal void SelectItem(ItemVM itemVM)
        {
            this.Selection.Clear();
            // A null item, or one without an effect item, leaves the selection empty, and the
            // change is still raised.
            if (itemVM?.EffectItem != null)
            {
                this.Selection.Layer = itemVM.EffectItem?.ParentLayer;
                this.Selection.AddItem(itemVM);
            }

            this.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// Shows the timeline from the offset at the starting zoom (one time unit per pixel).
        /// </summary>
        internal void ChangeZoomLevel(long withOffset)
        {
            // The view is set before each property, so the getters, which read the view, already
            // return the new values when PropertyChanged fires; the setters notify only if their
            // stored field differed.
            this.TimelineView.TimeUnitsPerPixel = 1.0;
            this.Scale = 1.0;
            this.TimelineView.Offset = withOffset;
            this.Offset = withOffset;
        }

        internal void SelectSection(int index)
        {
            this.Selection.Clear();
            // The section is looked up on the view by its index.
            this.Selection.Section = this.TimelineView.GetSection(index);

            this.Selection.RaiseSelectionChanged();
        }
    }
}

using Torverex.Devices.Arrangement;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.Control.TimelineVM
{
    /// <summary>
    /// The view model of one timeline track: joins the layout track (the model) to the layer the
    /// timeline shows. The expanded state is kept in the model, so it is saved with the layout.
    /// </summary>
    public class TrackVM : NotifyChangeBase, ILayerContent
    {
        public TrackVM(TimelineLayoutTrack trackModel, bool isBackgroundTrack)
        {
            TrackModel = trackModel;
            IsBackgroundTrack = isBackgroundTrack;
        }

        public TimelineLayoutTrack TrackModel { get; }

        /// <summary>
        /// The layout group the track plays on; null for the tracks of a layered effect.
        /// </summary>
        public LayoutGroup Group => TrackModel.Group;

        public bool IsBackgroundTrack { get; }

        public TimelineLayer Layer { get; set; }

        public bool IsExpanded
        {
            get => TrackModel.IsExpanded;
            set
            {
                TrackModel.IsExpanded = value;
                OnPropertyChanged();
            }
        }
    }
}

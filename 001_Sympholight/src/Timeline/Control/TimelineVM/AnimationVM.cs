using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.Control.TimelineVM
{
    /// <summary>
    /// The view model of one animation track of an item: joins the layout animation track to the
    /// animation layer (its key frames) the timeline shows.
    /// </summary>
    public class AnimationVM : NotifyChangeBase, ILayerContent
    {
        private bool isExpanded;

        public AnimationVM(TimelineLayoutAnimationTrack animationTrack)
        {
            AnimationTrack = animationTrack;
        }

        public TimelineLayoutAnimationTrack AnimationTrack { get; }

        public TimelineLayer Layer { get; set; }

        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }
    }
}

using Torverex.Content.Model;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.ViewModel
{
    /// <summary>
    /// View model behind one timeline layer; ITimelineLayeredItem.AddNewLayer takes one of these
    /// per layer.
    /// </summary>
    public interface ILayerContent
    {
        /// <summary>
        /// The View Projection of the track controlled by this TimeTreeViewModel.
        /// </summary>
        Sympholight.Timeline.View.TimelineLayer Layer { get; set; }

        /// <summary>
        /// Returns whether the corresponding layer is expanded or not.
        /// </summary>
        bool IsExpanded { get; set; }
    }
}

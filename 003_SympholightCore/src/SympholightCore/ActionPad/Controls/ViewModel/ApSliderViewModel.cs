using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one slider control: its state is an ApSliderData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApSliderViewModelFactory.
    /// </summary>
    public class ApSliderViewModel : ApBaseViewModel<ApSliderData>
    {
        public ApSliderViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one togglebutton control: its state is an ApToggleButtonData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApToggleButtonViewModelFactory.
    /// </summary>
    public class ApToggleButtonViewModel : ApBaseViewModel<ApToggleButtonData>
    {
        public ApToggleButtonViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

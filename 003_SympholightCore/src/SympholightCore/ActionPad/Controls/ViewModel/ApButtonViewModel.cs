using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one button control: its state is an ApButtonData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApButtonViewModelFactory.
    /// </summary>
    public class ApButtonViewModel : ApBaseViewModel<ApButtonData>
    {
        public ApButtonViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one tab control: its state is an ApTabData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApTabViewModelFactory.
    /// </summary>
    public class ApTabViewModel : ApBaseViewModel<ApTabData>
    {
        public ApTabViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

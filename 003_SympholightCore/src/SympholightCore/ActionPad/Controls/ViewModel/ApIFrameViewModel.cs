using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one iframe control: its state is an ApIFrameData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApIFrameViewModelFactory.
    /// </summary>
    public class ApIFrameViewModel : ApBaseViewModel<ApIFrameData>
    {
        public ApIFrameViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

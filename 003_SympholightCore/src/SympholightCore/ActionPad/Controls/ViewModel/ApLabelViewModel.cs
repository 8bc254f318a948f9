using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one label control: its state is an ApLabelData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApLabelViewModelFactory.
    /// </summary>
    public class ApLabelViewModel : ApBaseViewModel<ApLabelData>
    {
        public ApLabelViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one image control: its state is an ApImageData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApImageViewModelFactory.
    /// </summary>
    public class ApImageViewModel : ApBaseViewModel<ApImageData>
    {
        public ApImageViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

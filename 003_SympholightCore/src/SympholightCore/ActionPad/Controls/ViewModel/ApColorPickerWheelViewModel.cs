using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one color wheel picker control: its state is an ApColorPickerWheelData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApColorPickerWheelViewModelFactory.
    /// </summary>
    public class ApColorPickerWheelViewModel : ApBaseViewModel<ApColorPickerWheelData>
    {
        public ApColorPickerWheelViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

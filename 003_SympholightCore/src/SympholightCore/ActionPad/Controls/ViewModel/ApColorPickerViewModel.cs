using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// View model of one colorpicker control: its state is an ApColorPickerData object, read and written as JSON
    /// (see ApBaseViewModel), built by ApColorPickerViewModelFactory.
    /// </summary>
    public class ApColorPickerViewModel : ApBaseViewModel<ApColorPickerData>
    {
        public ApColorPickerViewModel(DesignTimeContentObject designTimeContentObject,
            IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(designTimeContentObject, actionPadPropertyControl, mediaManager)
        {
        }
    }
}

/*
 * Builds ApColorPickerViewModel objects for content of ApColorPicker.Type. The property control
 * and media manager go from the base to each view model, and a static field holds one lazily
 * created factory for shared use.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApColorPickerViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Set on the first GetInstance call and never cleared afterward.
        /// </summary>
        private static ApColorPickerViewModelFactory _instance;

        public ApColorPickerViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApColorPicker.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApColorPickerViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApColorPickerViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Each call yields a separate view model bound to the given design-time content
            // object.
            return new ApColorPickerViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

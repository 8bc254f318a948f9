using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    /// <summary>
    /// Creates color wheel picker view models for content objects of type ApColorPickerWheel.Type.
    /// </summary>
    public class ApColorPickerWheelViewModelFactory : ApViewModelFactory
    {
        private static ApColorPickerWheelViewModelFactory _instance;

        public ApColorPickerWheelViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApColorPickerWheel.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        /// <summary>
        /// The first call's arguments fix the shared instance. Later calls return that instance and
        /// ignore the arguments they pass.
        /// </summary>
        public static ApColorPickerWheelViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApColorPickerWheelViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Each call builds a new view model that shares this factory's property control and
            // media manager.
            return new ApColorPickerWheelViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

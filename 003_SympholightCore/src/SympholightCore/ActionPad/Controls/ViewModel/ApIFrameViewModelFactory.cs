/*
 * Builds ApIFrameViewModel objects for content of ApIFrame.Type. The property control and media
 * manager kept in the ApViewModelFactory base are passed on, and GetInstance keeps a single cached
 * factory.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApIFrameViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Filled lazily by GetInstance and shared by all of its callers.
        /// </summary>
        private static ApIFrameViewModelFactory _instance;

        public ApIFrameViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApIFrame.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApIFrameViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // After the first creation, the arguments of this call are ignored.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApIFrameViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Builds a new view model for every content object requested.
            return new ApIFrameViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

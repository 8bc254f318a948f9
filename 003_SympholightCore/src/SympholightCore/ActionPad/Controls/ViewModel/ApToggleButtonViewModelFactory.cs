/*
 * Builds ApToggleButtonViewModel objects for content of ApToggleButton.Type. The property control
 * and media manager kept by the ApViewModelFactory base are handed on, and GetInstance caches a
 * single shared factory.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApToggleButtonViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Process-wide cache; constructing the class directly bypasses it.
        /// </summary>
        private static ApToggleButtonViewModelFactory _instance;

        public ApToggleButtonViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApToggleButton.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApToggleButtonViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // Arguments matter only on the call that creates the factory.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApToggleButtonViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Creates a distinct view model for each content object, with no cache.
            return new ApToggleButtonViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

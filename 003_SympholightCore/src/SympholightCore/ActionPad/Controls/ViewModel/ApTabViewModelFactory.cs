/*
 * Builds ApTabViewModel objects for content of ApTab.Type. The property control and media manager
 * come from the base, and a static field caches one factory created on first request.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApTabViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Lazily filled by GetInstance; it is never reset.
        /// </summary>
        private static ApTabViewModelFactory _instance;

        public ApTabViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApTab.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApTabViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // Once a factory is cached, the arguments of this call are not consulted.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApTabViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Every call yields a fresh view model tied to the given content object.
            return new ApTabViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

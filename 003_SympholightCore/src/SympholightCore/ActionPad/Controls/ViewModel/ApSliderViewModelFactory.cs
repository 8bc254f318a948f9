/*
 * Builds ApSliderViewModel objects for content of ApSlider.Type. The property control and media
 * manager held in ApViewModelFactory are passed through, and GetInstance lazily creates one shared
 * factory.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApSliderViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Shared by all GetInstance callers once it has been set.
        /// </summary>
        private static ApSliderViewModelFactory _instance;

        public ApSliderViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApSlider.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApSliderViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // The first caller's property control and media manager are kept for good.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApSliderViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Builds one new view model per call, with no per-object caching.
            return new ApSliderViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

/*
 * Builds ApButtonViewModel objects for content of ApButton.Type. Each one gets the property
 * control and media manager held by the ApViewModelFactory base, and GetInstance caches one shared
 * factory.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApButtonViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// One cache for the whole process. The public constructor can still create separate
        /// factories outside this cache.
        /// </summary>
        private static ApButtonViewModelFactory _instance;

        public ApButtonViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApButton.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApButtonViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // Only the first call's arguments are used; later calls return the cached factory and
            // ignore what they pass.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApButtonViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // A new view model on every call; results are not cached per content object.
            return new ApButtonViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

/*
 * Builds ApImageViewModel objects for content of ApImage.Type. They receive the property control
 * and media manager stored in the base, and GetInstance caches one shared factory.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApImageViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Shared cache; the constructor stays public, so extra factories can still be made
        /// directly.
        /// </summary>
        private static ApImageViewModelFactory _instance;

        public ApImageViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApImage.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApImageViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // Returns the cached factory regardless of the arguments, once one exists.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApImageViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // No reuse: every call makes a fresh view model.
            return new ApImageViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

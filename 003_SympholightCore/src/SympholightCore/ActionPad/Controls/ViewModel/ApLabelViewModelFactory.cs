/*
 * Builds ApLabelViewModel objects for content of ApLabel.Type. The property control and media
 * manager come from the base, and a static field holds one lazily built factory.
 */
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public class ApLabelViewModelFactory : ApViewModelFactory
    {
        /// <summary>
        /// Stays set for the life of the process once GetInstance has run.
        /// </summary>
        private static ApLabelViewModelFactory _instance;

        public ApLabelViewModelFactory(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
            : base(ApLabel.Type, actionPadPropertyControl, mediaManager)
        { 
        }

        public static ApLabelViewModelFactory GetInstance(IActionPadPropertyControl actionPadPropertyControl, MediaManager mediaManager)
        {
            // Arguments passed after the first successful call have no effect.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new ApLabelViewModelFactory(actionPadPropertyControl, mediaManager);
            return _instance;
        }

        public override ApViewModel CreateInstance(DesignTimeContentObject designTimeContentObject)
        {
            // Each request makes its own view model for the given content object.
            return new ApLabelViewModel(designTimeContentObject, ActionPadPropertyControl, MediaManager);
        }
    }
}

/*
 * Pairs an ActionPad element's implementation with its design-time spec, which is given either
 * directly or through a view model; each constructor sets only one of the two.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.ViewModel;
using Torverex.Content.Model;
using SympholightCore.ActionPad;

namespace Sympholight.ActionPad.Controls
{
    public class ActionPadElementItem
    {
        private readonly DesignTimeContentObject mSpec;
        private readonly ApImpl mImpl;
        private readonly ApViewModel mViewModel;

        public ActionPadElementItem(DesignTimeContentObject spec, ApImpl impl)
        {
            mSpec = spec;
            mImpl = impl;
        }

        public ActionPadElementItem(ApViewModel viewModel, ApImpl impl)
        {
            mViewModel = viewModel;
            mImpl = impl;
        }

        public ApImpl Impl => mImpl;

        public ApViewModel ViewModel => mViewModel;

        /// <summary>
        /// With the view-model constructor mSpec is null, so the spec is read from the view model;
        /// otherwise the direct spec is returned.
        /// </summary>
        public DesignTimeContentObject Spec => mSpec ?? ViewModel.Spec;
    }
}

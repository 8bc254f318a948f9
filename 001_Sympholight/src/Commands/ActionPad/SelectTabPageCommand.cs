/*
 * Command that selects an Action Pad editor in the tree and then one of its tab pages; undoing
 * does nothing, so the selection stays.
 */
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Commands;
using System;

namespace Sympholight.Commands.ActionPad
{
    public class SelectTabPageCommand : AbstractCommand
    {
        private readonly IEditorDocument _editorDocument;
        private readonly Guid _targetDeviceId;
        private readonly String _targetTabpageId;

        public SelectTabPageCommand(IEditorDocument editorDocument, Guid targetDeviceId, String targetTabpageId, CommandManager.FocusDelegate focus) : base(focus)
        {
            _editorDocument = editorDocument;
            _targetDeviceId = targetDeviceId;
            _targetTabpageId = targetTabpageId;
        }

        protected override void ExecuteCore()
        {
            // A null document or an unknown device id leaves the selection unchanged.
            GuiEditorTreeItemViewModel editorViewModel = _editorDocument?.FindEditor(_targetDeviceId);
            if (editorViewModel != null)
            {
                editorViewModel.IsSelected = true;
                // An editor without pages is still selected, but no page is touched.
                if (editorViewModel.Pages != null && editorViewModel.Pages.Count > 0)
                {
                    PageTreeItemViewModel tabPage = null;
                    // A null or empty page id selects the last page. Otherwise the first page with
                    // a matching id is chosen, and no match leaves only the editor selected.
                    if (String.IsNullOrEmpty(_targetTabpageId))
                    {
                        tabPage = editorViewModel.Pages[editorViewModel.Pages.Count - 1];
                    }
                    else
                    {
                        for (int i = 0; i < editorViewModel.Pages.Count; i++)
                        {
                            if (editorViewModel.Pages[i].Id == _targetTabpageId)
                            {
                                tabPage = editorViewModel.Pages[i];
                                break;
                            }
                        }
                    }
                    if (tabPage != null)
                    {
                        tabPage.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// The previous selection is not recorded, so there is nothing to restore.
        /// </summary>
        protected override void UnExecuteCore()
        {
        }
    }
}

/*
 * Undoable creation of a device project that copies the tab pages of an existing project.
 * ExecuteCore asks the editor document for a new editor. Inside a silent update on the source
 * project's owner, it shallow-clones each distinct tab and that tab's distinct child controls,
 * rewires their ID and parent ID properties, and appends each cloned tab to the new project's
 * items. UnExecuteCore deletes the new project's pages from last to first, removes its editor and
 * forgets it.
 */
using System.Linq;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Undo;
using SympholightCore.ActionPad.Controls.ContentModel;
using SympholightCore.ContentModel;

namespace Sympholight.ActionPad.Controls.Undo
{
    /// <summary>
    /// Command to create device project
    /// </summary>
    public class CreateDeviceProjectCommand : AbstractCommand
    {
        /// <summary>
        /// Releated DTO object
        /// </summary>
        private readonly IEditorDocument _editorDocument;

        /// <summary>
        /// View model for device project
        /// </summary>
        private readonly GuiEditorTreeItemViewModel _viewModel;

        /// <summary>
        /// Device project name
        /// </summary>
        private string _newName;

        /// <summary>
        /// Project that we want to create
        /// </summary>
        private GuiEditorTreeItemViewModel _toCreate;
        
        public CreateDeviceProjectCommand(IEditorDocument editorDocument
            , GuiEditorTreeItemViewModel viewModel
            , string newName
            , CommandManager.FocusDelegate focus) : base(focus)
        {
            _editorDocument = editorDocument;
            _viewModel = viewModel;
            _newName = newName;
        }

        protected override void ExecuteCore()
        {
            _toCreate = _editorDocument.CreateEditor(_newName);
            // With no source view model nothing is copied, and the new editor is kept as it was
            // created.
            if (_viewModel != null)
            {
                // Start silence update
                _viewModel.Control.Spec.Owner.BeginSilentUpdate();

                // A null result from CreateEditor skips the copy but still closes the silent
                // update opened above.
                if (_toCreate != null)
                {
                    foreach (DesignTimeContentObject tab in
                        _viewModel.Control.Spec.GetPropertyValue(ApContent.PropertyItems).Distinct())
                    {
                        var newTab = tab.ShallowClone();
                        newTab.SetPropertyValue(ApBasic.PropertyId, newTab.ID.ToString());
                        // The cloned tab gets its own ID in both the ID property and the parent ID
                        // property.
                        newTab.SetPropertyValue(ApBasic.PropertyParentId, newTab.ID.ToString());
                        var i = 0;
                        // i tracks the slot in the cloned tab's child collection: for children A
                        // and B, slot 0 receives A's clone and slot 1 receives B's clone.
                        foreach (DesignTimeContentObject control in tab.GetPropertyValue(ApTab.PropertyChildItems).Distinct())
                        {
                            var newControl = control.ShallowClone();
                            newControl.SetPropertyValue(ApBasic.PropertyId, newControl.ID.ToString());
                            // Each cloned control points at the cloned tab's ID, not at the
                            // original tab's ID.
                            newControl.SetPropertyValue(ApBasic.PropertyParentId, newTab.GetPropertyValue(ApBasic.PropertyId));
                            ((ObjectRefCollectionDesignTimeProperty)newTab.GetProperty(ApTab.PropertyChildItems))
                                .ReplaceCollectionValue(i, newControl);
                            i = i + 1;
                        }
                        // Add tab to device view model
                        ((ObjectRefCollectionDesignTimeProperty)_toCreate.Control.Spec.GetProperty(ApContent.PropertyItems)).
                            AddCollectionValue(newTab);
                    }
                }

                // End silence update
                _viewModel.Control.Spec.Owner.EndSilentUpdate();
            }
        }

        protected override void UnExecuteCore()
        {
            if (_toCreate != null)
            {
                _toCreate.Control.Spec.Owner.BeginSilentUpdate();
                // Counting down keeps the remaining indices valid if deleting a page removes it
                // from Pages.
                for (int i = _toCreate.Pages.Count - 1; i >= 0; i--)
                {
                    PageTreeItemViewModel page = _toCreate.Pages[i];
                    if (page != null) _toCreate.Control.ControlManager.DeleteTabPage(page.Id, false);
                }
                _toCreate.Control.Spec.Owner.EndSilentUpdate();
                _editorDocument.DeleteEditor(_toCreate);
                // Clearing the reference makes a second undo a no-op, and a later ExecuteCore
                // builds a fresh project from the source again.
                _toCreate = null;
            }
        }
    }
}

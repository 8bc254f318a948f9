/*
 * Undoable removal of a device project together with its tab pages and their controls. The first
 * ExecuteCore snapshots each page and its distinct child items as persistent objects, collects
 * their content types, then removes the project. Later runs remove the project that undo rebuilt.
 * UnExecuteCore creates a new editor under the same name, reads every snapshot back inside a
 * silent update, attaches only the tabs to the project items and then resolves pending properties.
 * The snapshot is taken once, so every undo restores the state seen at the first removal.
 */
using System.Collections.Generic;
using System.Linq;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Undo;
using SympholightCore.ActionPad.Controls.ContentModel;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;

namespace Sympholight.ActionPad.Controls.Undo
{
    /// <summary>
    /// Command used to remove a device project
    /// </summary>
    public class RemoveDeviceProjectCommand : AbstractCommand
    {
        /// <summary>
        /// Releated DTO object
        /// </summary>
        private readonly IEditorDocument _editorDocument;

        /// <summary>
        /// View model
        /// </summary>
        private readonly GuiEditorTreeItemViewModel _viewModel;

        /// <summary>
        /// Project that will be removed
        /// </summary>
        private GuiEditorTreeItemViewModel _toRemove;

        /// <summary>
        /// Design time objects in the project
        /// </summary>
        private List<DesignTimeContentObject> _designTimeElements = new List<DesignTimeContentObject>();

        /// <summary>
        /// Design time class types in the project
        /// </summary>
        private readonly HashSet<ContentObjectType> _designTimeTypes = new HashSet<ContentObjectType>();

        /// <summary>
        /// List of persistent content objects in the project
        /// </summary>
        private List<PersistentContentObject> _persistentElements;

        /// <summary>
        /// Flag to indicator if project is removed
        /// </summary>
        private bool _isRemoved;

        public RemoveDeviceProjectCommand(IEditorDocument editorDocument
            , GuiEditorTreeItemViewModel viewModel
            , CommandManager.FocusDelegate focus) : base(focus)
        {
            _editorDocument = editorDocument;
            _viewModel = viewModel;
            _persistentElements = new List<PersistentContentObject>();
        }

        protected override void ExecuteCore()
        {
            // On a redo, _toRemove is the editor built by the last undo, because the first run
            // already deleted _viewModel's editor.
            if (_isRemoved)
            {
                RemoveDeviceProject(_toRemove);
            }
            else
            {
                PersistentModelWriter writer = new PersistentModelWriter(_viewModel.Control.Spec.Owner);

                // Record pages information
                for (int i = 0; i < _viewModel.Pages.Count; i++)
                {
                    DesignTimeContentObject page = _viewModel.Control.ControlManager.GetElement(_viewModel.Pages[i].Id).Spec;
                    _designTimeElements.Add(page);
                    // Types go into a HashSet, so each type is kept once no matter how many
                    // objects share it.
                    _designTimeTypes.Add(page.Type);
                    // Each page is written before its children, so the persistent list runs page,
                    // that page's children, next page, and so on.
                    _persistentElements.Add(writer.GetPersistentObject(page));
                    foreach (var element in page.GetPropertyValue(ApTab.PropertyChildItems).Distinct())
                    {
                        _persistentElements.Add(writer.GetPersistentObject(element));
                        _designTimeElements.Add(element);
                        _designTimeTypes.Add(element.Type);
                    }
                }
                RemoveDeviceProject(_viewModel);

                // Set _isRemoved flag to true
                _isRemoved = true;
            }

        }

        protected override void UnExecuteCore()
        {
            _toRemove = _editorDocument.CreateEditor(_viewModel.Name);
            // The reader receives the types collected on the first run, copied out of the set into
            // a new list.
            PersistentModelReader reader = new PersistentModelReader(_toRemove.Control.Spec.Owner, new List<ContentObjectType>(_designTimeTypes));

            // Add to parent
            _toRemove.Control.Spec.Owner.BeginSilentUpdate();
            foreach (PersistentContentObject po in _persistentElements)
            {
                DesignTimeContentObject d;
                if (reader.ReadContentObject(po, out d))
                {
                    // Only tabs are added to the project items; child controls are read too but
                    // are not attached here.
                    if (d.Type == ApTab.Type)
                    {
                        ((ObjectRefCollectionDesignTimeProperty)_toRemove.Control.Spec.GetProperty(ApContent.PropertyItems)).
                            AddCollectionValue(d);
                        
                    }
                }
            }
            _toRemove.Control.Spec.Owner.EndSilentUpdate();
            // This runs after every object has been read and the silent update has closed, so
            // pending properties are resolved only once the whole snapshot exists.
            reader.ResolvePendingProperties();
        }

            /// <summary>
            /// Helper method to remove a device project
            /// </summary>
            /// <param name="viewModel">Project to remove</param>
        private void RemoveDeviceProject(GuiEditorTreeItemViewModel viewModel)
        {
            viewModel.Control.Spec.Owner.BeginSilentUpdate();
            // Pages are deleted from the last index down and true is passed to DeleteTabPage,
            // unlike the false used by CreateDeviceProjectCommand's undo.
            for (int i = viewModel.Pages.Count - 1; i >= 0; i--)
            {
                PageTreeItemViewModel page = viewModel.Pages[i];
                if (page != null) viewModel.Control.ControlManager.DeleteTabPage(page.Id, true);
            }
            viewModel.Control.Spec.Owner.EndSilentUpdate();
            _editorDocument.DeleteEditor(viewModel);
        }
    }
}

/*
 * Undoable command that deletes an Action Pad editor with all its tab pages. Executing snapshots
 * each page and its child items as persistent objects, along with the set of their content types,
 * then deletes every page and finally the editor. Undoing recreates the editor under the saved
 * name, index and device id and reads the snapshot back into its design-time content. It then
 * reattaches the tab objects to the editor's item collection and resolves pending properties.
 */
using Torverex.Content.Model;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Commands;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Commands.ActionPad
{
    /// <summary>
    /// Represents a command to remove an Action Pad editor together with all of its pages from an
    /// <see cref="IEditorDocument"/>.
    /// </summary>
    public class RemoveDeviceProjectCommand : AbstractCommand
    {
        private readonly IEditorDocument _editorDocument;
        /// <summary>
        /// Types of every copied object; the reader used on undo is given this set as a list.
        /// </summary>
        private readonly ISet<ContentObjectType> _existingContentTypes = new HashSet<ContentObjectType>();
        private readonly List<PersistentContentObject> _objectsCopy;
        private readonly int _index;
        private readonly Guid _deviceId;
        private readonly String _name;

        public RemoveDeviceProjectCommand(IEditorDocument editorDocument, Guid deviceId, String name, int index, CommandManager.FocusDelegate focus) : base(focus)
        {
            _editorDocument = editorDocument;
            _name = name;
            _deviceId = deviceId;
            _index = index;
            _objectsCopy = new List<PersistentContentObject>();
        }

        protected override void ExecuteCore()
        {
            var editor = _editorDocument.FindEditor(_deviceId);
            if (editor != null)
            {
                // Prepare to copy the Action Pad editor for undoing.
                _existingContentTypes.Clear();
                // Both snapshots are cleared so that executing again after an undo records only
                // the current state.
                _objectsCopy.Clear();

                var objectCopyingReader = new PersistentModelWriter(editor.Control.Spec.Owner, null);

                // Add all tab page objects to deleted
                for (int i = 0; i < editor.Pages.Count; i++)
                {
                    var designTimeContentObject = editor.Control.ControlManager.GetApViewModelControl(editor.Pages[i].Id).Spec;
                    _existingContentTypes.Add(designTimeContentObject.Type);
                    // Each page is copied before its children, so the snapshot lists a page
                    // followed by its own items.
                    _objectsCopy.Add(PersistentModelWriter.GetPersistentObject(designTimeContentObject));

                    // Distinct keeps an item listed more than once on a page from being copied
                    // twice.
                    foreach (DesignTimeContentObject item in designTimeContentObject.GetPropertyValue(Torverex.Content.ActionPad.Controls.ContentModel.ApTab.PropertyChildItems).ToList().Distinct())
                    {
                        _objectsCopy.Add(PersistentModelWriter.GetPersistentObject(item));
                        _existingContentTypes.Add(item.Type);
                    }
                }
                RemovePageFromEditor(editor);
            }
        }

        protected override void UnExecuteCore()
        {
            var editor = _editorDocument.CreateEditor(_name, _index, _deviceId);

            var reader = new PersistentModelReader(editor.Control.Spec.Owner, new List<ContentObjectType>(_existingContentTypes));

            foreach (PersistentContentObject persistentContentObject in _objectsCopy)
            {
                if (reader.ReadContentObject(persistentContentObject, out DesignTimeContentObject designTimeObject))
                {
                    // Only tab objects are appended to the editor's item collection, in the order
                    // they were copied, which follows the original page order.
                    if (designTimeObject.Type == Torverex.Content.ActionPad.Controls.ContentModel.ApTab.Type)
                    {
                        ((ObjectRefCollectionDesignTimeProperty)editor.Control.Spec.GetProperty(Torverex.Content.ActionPad.Controls.ContentModel.ApContent.PropertyItems)).AddCollectionValue(designTimeObject);
                    }
                }
            }
            // Runs once after all objects are read, so pending properties can point at any
            // restored object regardless of read order.
            reader.ResolvePendingProperties();
        }

        private void RemovePageFromEditor(GuiEditorTreeItemViewModel editor)
        {
            if (editor != null)
            {
                // Pages are deleted from last to first before the editor itself is removed.
                for (var i = editor.Pages.Count - 1; i >= 0; i--)
                {
                    PageTreeItemViewModel pageViewModel = editor.Pages[i];
                    if (pageViewModel != null)
                    {
                        editor.Control.ControlManager.DeleteTabPage(pageViewModel.Id, true);
                    }
                }
                _editorDocument.DeleteEditor(editor);
            }
        }
    }
}

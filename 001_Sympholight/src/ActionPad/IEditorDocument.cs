using System;
using Torverex.Content.Model;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// The document that holds the open Action Pad editors, one per device; the Action Pad undo
    /// commands find, create and delete editors through it by device id.
    /// </summary>
    public interface IEditorDocument
    {
        /// <summary>
        /// Returns the editor of the device, or null when no editor is open for it.
        /// </summary>
        GuiEditorTreeItemViewModel FindEditor(Guid deviceId);

        /// <summary>
        /// Opens an editor for an Action Pad root object already in the content.
        /// </summary>
        GuiEditorTreeItemViewModel CreateEditor(DesignTimeContentObject apRoot, bool activate);

        /// <summary>
        /// Creates an empty editor with the given name at the given index for the device.
        /// </summary>
        GuiEditorTreeItemViewModel CreateEditor(string name, int index, Guid deviceId);

        /// <summary>
        /// Closes and removes the editor.
        /// </summary>
        void DeleteEditor(GuiEditorTreeItemViewModel editor);
    }
}

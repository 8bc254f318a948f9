/*
 * Undoable removal of one tab page. Executing deletes the page by id from the editor found by
 * device id, and undoing rebuilds it at its saved index from the JSON captured at construction.
 */
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Commands;
using System;

namespace Sympholight.Commands.ActionPad
{
    public class RemoveTabPageCommand : AbstractCommand
    {
        private readonly IEditorDocument _editorDocument;
        private readonly String _pageId, _pageJson;
        private readonly int _index;
        private readonly Guid _deviceId;

        public RemoveTabPageCommand(IEditorDocument editorDocument, Guid deviceId, String tabPageId, String tabPageJson, int index, CommandManager.FocusDelegate focus) : base(focus)
        {
            _pageId = tabPageId;
            _pageJson = tabPageJson;
            _index = index;
            _deviceId = deviceId;
            _editorDocument = editorDocument;
        }

        protected override void ExecuteCore()
        {
            var controlManager = _editorDocument.FindEditor(_deviceId)?.Control.ControlManager;
            // When no editor exists for the device, the command does nothing, on execute and on
            // undo alike.
            if (controlManager == null)
            {
                return;
            }
            controlManager.DeleteTabPage(_pageId, true);
        }

        protected override void UnExecuteCore()
        {
            var controlManager = _editorDocument.FindEditor(_deviceId)?.Control.ControlManager;
            if (controlManager == null)
            {
                return;
            }

            // The page comes back from the stored JSON, so changes made to the page after the
            // command was built are not restored.
            controlManager.EditorScriptHandler.CreateTabPage(_pageJson, true, false, _index);
        }
    }
}

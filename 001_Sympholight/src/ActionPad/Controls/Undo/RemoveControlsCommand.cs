/*
 * Undoable removal of selected controls from one tab page. ExecuteCore snapshots the serialized
 * controls, deletes each one from the tab and clears the selection. UnExecuteCore recreates every
 * snapshot entry on the tab, then selects them and shows their properties. Both can-execute checks
 * need the tab page to exist and ask the ControlManager whether the list is selected: it must be
 * selected to run and not selected to undo.
 */
using System.Collections.Generic;
using Sympholight.Undo;

namespace Sympholight.ActionPad.Controls.Undo
{
    /// <summary>
    /// Command to remve controls.
    /// </summary>
    public class RemoveControlsCommand : AbstractCommand
    {
        private readonly List<string> _listJson;

        private readonly ControlManager _manager;

        private readonly List<string> _tempJson;

        private readonly string _tabPageID;

        private readonly IGuiEditorWebScriptHandler _scriptHandler;

        public RemoveControlsCommand(ControlManager manager
            , IGuiEditorWebScriptHandler  scriptHandler
            , List<string> listJson
            , string tabpageID
            , CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _manager = manager;
            _listJson = listJson;
            _tabPageID = tabpageID;
            _scriptHandler = scriptHandler;

            _tempJson = new List<string>();
        }

        protected override void ExecuteCore()
        {
            // Copying before deleting gives undo its own list, so later changes to the caller's
            // list do not change what is restored.
            _tempJson.Clear();
            _tempJson.AddRange(_listJson);

            for (int i = 0; i < _listJson.Count; i++)
            {
                _scriptHandler.Delete(_listJson[i], _tabPageID);
            }

            _scriptHandler.UnselectAll();
        }

        protected override void UnExecuteCore()
        {
            for (int i = 0; i < _tempJson.Count; i++)
            {
                _scriptHandler.Create(_tempJson[i],_tabPageID);
            }

            // Selection runs in a second pass, after every control has been created.
            for (int i = 0; i < _tempJson.Count; i++)
            {
                _scriptHandler.SetSelectedControl(_tempJson[i]);
            }
            _manager.ShowProperty(_tempJson);
        }

        protected override bool CoreCanExecute()
        {
            if (_scriptHandler.TabpageExist(_tabPageID))
            {
                return _manager.isSelectedControl(_listJson);
            }
            return false;
        }

        protected override bool CoreCanUnExecute()
        {
            if (_scriptHandler.TabpageExist(_tabPageID))
            {
                return _manager.isSelectedControl(_listJson) == false;
            }
            return false;
        }
    }
}

/*
 * Undoable creation of a set of serialized controls on one tab page. The first ExecuteCore only
 * builds property entries through the ControlManager and arms the command. Each later run creates
 * the controls through the script handler, selects them and shows their properties. UnExecuteCore
 * clears the selection and deletes every stored value from the tab. Running needs the tab page to
 * exist and none of the keys selected; undoing needs the tab page and all of the keys selected.
 */
using Sympholight.Undo;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.ActionPad.Controls.Undo
{
    public class CreateControlsCommand : AbstractCommand
    {
        /// <summary>
        /// The keys are checked against the selection by the can-execute methods, and the values
        /// are the serialized controls passed to the script handler and the ControlManager.
        /// </summary>
        private readonly Dictionary<string, string> _listJson;

        private readonly ControlManager _manager;

        private readonly string _tabPageID;

        /// <summary>
        /// Serialized controls are ready to create.
        /// First will use CreateProperty, then Create and SetSelectedControl.
        /// </summary>
        private bool _readyToCreate;

        private Dictionary<string, string> _toRemove;

        private readonly IGuiEditorWebScriptHandler _scriptHandler;

        public CreateControlsCommand(ControlManager manager
            , IGuiEditorWebScriptHandler scriptHandler
            , Dictionary<string, string> dictJson
            , string tabpageID
            , CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _manager     = manager;
            _tabPageID   = tabpageID;
            _listJson    = dictJson;
            _scriptHandler = scriptHandler;
            _readyToCreate = false;
        }

        protected override void ExecuteCore()
        {
            // With the flag set, every control is created in one pass before a second pass selects
            // them, so no selection call runs before all controls exist.
            if (_readyToCreate)
            {
                List<string> json = _listJson.Values.ToList();
                foreach (var js in json)
                {
                    _scriptHandler.Create(js, _tabPageID);
                }

                foreach (var js in json)
                {
                    _scriptHandler.SetSelectedControl(js, _tabPageID);
                }
                _manager.ShowProperty(json);
            }
            else
            {
                // This holds the same dictionary reference, not a copy, so undo deletes whatever
                // that dictionary contains when it runs.
                _toRemove = _listJson;

                List<string> json = _listJson.Values.ToList();
                foreach (var js in json)
                {
                    _manager.CreateProperty(js);
                }
                _manager.ShowProperty(json);

                _readyToCreate = true;
            }
        }

        protected override void UnExecuteCore()
        {
            _scriptHandler.UnselectAll();
            foreach (var id in _toRemove.Values)
            {
                _scriptHandler.Delete(id, _tabPageID);
            }
        }

        protected override bool CoreCanExecute()
        {
            if (_scriptHandler.TabpageExist(_tabPageID))
            {
                foreach (var j in _listJson.Keys)
                {
                    if (_manager.isSelectedControl(j))
                        return false;
                }
                // An empty dictionary passes this check as long as the tab page exists, and it
                // also passes the undo check below.
                return true;
            }

            return false;
        }

        protected override bool CoreCanUnExecute()
        {
            if (_scriptHandler.TabpageExist(_tabPageID))
            {
                foreach (var j in _listJson.Keys)
                {
                    if (!_manager.isSelectedControl(j))
                        return false;
                }
                return true;
            }
            return false;
        }
    }
}

/*
 * Undoable removal of one tab page. ExecuteCore deletes the page by ID through the ControlManager,
 * and UnExecuteCore recreates it through the script handler from the JSON and index given at
 * construction.
 */
using Sympholight.Undo;

namespace Sympholight.ActionPad.Controls.Undo
{
    public class RemoveTabPageCommand : AbstractCommand
    {
        private readonly ControlManager _manager;

        private readonly string _tabJson;

        private readonly IGuiEditorWebScriptHandler _scriptHandler;

        private readonly string _tabPageId;

        /// <summary>
        /// Passed to CreateTabPage on undo so the page is recreated at this stored index.
        /// </summary>
        private readonly int _index;

        public RemoveTabPageCommand(ControlManager manager
            , IGuiEditorWebScriptHandler scriptHandler
            , string tabPageId
            , string tabPageJson
            ,int index
            , CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _manager   = manager;
            _scriptHandler = scriptHandler;
            _tabPageId = tabPageId;
            _tabJson   = tabPageJson;
            _index     = index;
        }

        protected override void ExecuteCore()
        {
            _manager.DeleteTabPage(_tabPageId);
        }

        protected override void UnExecuteCore()
        {
            // The two false arguments match the ones CreateTabPageCommand passes when it recreates
            // a page from JSON.
            _scriptHandler.CreateTabPage(_tabJson, false,false,_index);
        }
    }
}

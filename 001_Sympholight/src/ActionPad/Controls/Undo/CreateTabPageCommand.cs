using Sympholight.Undo;

namespace Sympholight.ActionPad.Controls.Undo
{
    /// <summary>
    /// Command for creating a new tap page
    /// </summary>
    public class CreateTabPageCommand : AbstractCommand
    {
        /// <summary>
        /// Undoable step that adds a new tab page.
        /// </summary>
        private readonly ControlManager _manager;

        private readonly IGuiEditorWebScriptHandler _scriptHandler;

        /// <summary>
        /// Page is ready to create, it is a idempotency logic.
        /// First will create the page and keep its json, then recreate it from that json.
        /// </summary>
        private bool _readyToCreate;

        private string _tabJson;

        private string _tabPageId;

        public CreateTabPageCommand(ControlManager manager 
            , IGuiEditorWebScriptHandler scriptHandler
            , CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _manager    = manager;
            _scriptHandler = scriptHandler;
            _readyToCreate = false;
        }

        /// <summary>
        /// The first run creates a default page and keeps its id and json. Redo rebuilds that same
        /// page from the json, so the id that undo removes stays valid.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (_readyToCreate)
            {
                _scriptHandler.CreateTabPage(_tabJson, false, false);
            }
            else
            {
                _scriptHandler.CreateTabPage();
                // The page that was just created is taken to be the active one.
                _tabPageId = _manager.GetActiveTabId();
                _tabJson   = _manager.GetActiveTabJson(_tabPageId);

                _readyToCreate = true;
            }
        }

        protected override void UnExecuteCore()
        {
            _scriptHandler.RemoveTabPage(_tabPageId, false);
        }
    }
}

/*
 * Adds one tab page to a device's editor as an undoable command. The first execution creates the
 * page from the given JSON, or as a blank page when there is none, and then records the new active
 * tab's id and JSON. Later executions replay that recorded JSON, and undo removes the page by the
 * recorded id.
 */
using System;
using Torverex.Content.Model;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using ApContentModel = Torverex.Content.ActionPad.Controls.ContentModel;

namespace Sympholight.Commands.ActionPad
{
    public class CreateTabPageCommand : AbstractCommand
    {
        /// <summary>
        /// Cleared only after a first creation has actually run. If the editor was missing, the
        /// next execution tries a first creation again.
        /// </summary>
        private bool firstCreate = true;
        private string newJson;
        private string newPageId;
        private readonly IEditorDocument editorDocument;
        private readonly Guid targetDeviceId;
        private readonly string sourceJson;

        public CreateTabPageCommand(IEditorDocument editorDocument, Guid targetDeviceId, string sourceJson, CommandManager.FocusDelegate focus) : base(focus)
        {
            this.editorDocument = editorDocument;
            this.targetDeviceId = targetDeviceId;
            this.sourceJson = sourceJson;
        }

        protected override void ExecuteCore()
        {
            if (!firstCreate)
            {
                //最后一次删除时保存的信息，删除的activepageid可能不是当前tab中的，需要用JSON进行Active
                ControlManager manager = this.editorDocument.FindEditor(targetDeviceId)?.Control.ControlManager;
                if (manager == null)
                {
                    return;
                }
                // Redo replays the JSON captured after the first creation, not the source JSON, so
                // the page comes back from its own recorded state.
                manager.EditorScriptHandler.CreateTabPage(newJson,true,true);
            }
            else
            {
                ControlManager manager = this.editorDocument.FindEditor(targetDeviceId)?.Control.ControlManager;
                if (manager != null)
                {
                    if (!string.IsNullOrEmpty(sourceJson))
                    {
                        manager.EditorScriptHandler.CreateTabPage(sourceJson,false,false);
                    }
                    else
                    {
                        manager.EditorScriptHandler.CreateTabPage(false);
                    }
                    
                    // The new page's id is read from the active tab, which relies on creation
                    // leaving the new page active.
                    newPageId = manager.GetActiveTabId();
                    newJson =  manager.GetActiveTabJson(newPageId);

                    firstCreate = false;
                }
            }
        }

        protected override void UnExecuteCore()
        {
            ControlManager manager = this.editorDocument.FindEditor(targetDeviceId)?.Control.ControlManager;
            if (manager == null)
            {
                return;
            }
            // Uses the id captured on first creation, which is never updated afterwards.
            manager.EditorScriptHandler.RemoveTabPage(newPageId);
        }
    }
}

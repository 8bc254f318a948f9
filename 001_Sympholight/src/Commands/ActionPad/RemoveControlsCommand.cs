/*
 * Removes a batch of controls from one tab page as an undoable command, keeping their JSON so undo
 * can create them again. The can-execute checks require the tab page to exist and look the
 * controls up by their JSON. Execution is allowed only while the controls are found, and undo only
 * while they are not.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.Data;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;

namespace Sympholight.Commands.ActionPad
{
    public class RemoveControlsCommand : AbstractCommand
    {
        private readonly List<string> listJsons;
        private readonly string tabpageID;
        private readonly IEditorDocument editorDocument;
        private readonly Guid deviceId;

        public RemoveControlsCommand(IEditorDocument editorDocument, Guid deviceId, List<string> listJson, string tabpageID, CommandManager.FocusDelegate focus) : base(focus)
        {
            this.listJsons = listJson;
            this.tabpageID = tabpageID;
            this.editorDocument = editorDocument;
            this.deviceId = deviceId;
        }

        protected override void ExecuteCore()
        {
            ControlManager manager = this.editorDocument.FindEditor(this.deviceId)?.Control.ControlManager;
            if (manager != null)
            {
                for (var i = 0; i < this.listJsons.Count; i++)
                {
                    manager.EditorScriptHandler.Delete(this.listJsons[i], this.tabpageID);
                }

                // Selection is cleared after the deletions, so no removed control stays selected.
                manager.EditorScriptHandler.UnselectAll();

            }
        }

        protected override void UnExecuteCore()
        {
            ControlManager manager = this.editorDocument.FindEditor(this.deviceId)?.Control.ControlManager;
            if (manager != null)
            {
                // All controls are recreated first and only then selected, so every control exists
                // before any selection is made. The property view is then shown for the whole
                // list.
                for (var i = 0; i < this.listJsons.Count; i++)
                {
                    manager.EditorScriptHandler.Create(this.listJsons[i], this.tabpageID);
                }

                for (var i = 0; i < this.listJsons.Count; i++)
                {
                    manager.EditorScriptHandler.SetSelectedControl(this.listJsons[i]);
                }

                manager.ShowProperty(this.listJsons);
            }
        }

        protected override bool CoreCanExecute()
        {
            ControlManager manager = this.editorDocument.FindEditor(this.deviceId)?.Control.ControlManager;
            if (manager != null)
            {
                //防止undo时控件的父控件找不到
                if (manager.EditorScriptHandler.TabpageExist(this.tabpageID))
                {
                    // A result other than -1 is taken to mean the controls are present. With no
                    // editor or no tab page, both checks answer false.
                    return manager.IndexOf(this.listJsons) != -1 ;
                }
                return false;
            }
            return false;
        }

        protected override bool CoreCanUnExecute()
        {
            ControlManager manager = this.editorDocument.FindEditor(this.deviceId)?.Control.ControlManager;
            if (manager != null)
            {
                if (manager.EditorScriptHandler.TabpageExist(this.tabpageID))
                {
                    return manager.IndexOf(this.listJsons) == -1 ;
                }
                return false;
            }
            return false;
        }
    }
}

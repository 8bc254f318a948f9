/*
 * Records one control's change as a pair of JSON snapshots. Execute applies the new one and undo
 * applies the old one, each through JsonActiveProcess.
 */
using System;
using Torverex.Content.ActionPad.Controls.Data;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;

namespace Sympholight.Commands.ActionPad
{
    public class ModifyControlCommand : AbstractCommand
    {
        private readonly string oldJson;
        private readonly string newJson;
        private readonly IEditorDocument editorDocument;
        private readonly Guid deviceId;

        public ModifyControlCommand(IEditorDocument editorDocument, Guid deviceId, string oldJson, string newJson, CommandManager.FocusDelegate focus):base(focus)
        {
            this.oldJson = oldJson;
            this.newJson = newJson;
            this.editorDocument = editorDocument;
            this.deviceId = deviceId;
        }

        protected override void ExecuteCore()
        {
            JsonActiveProcess(this.newJson);
        }

        protected override void UnExecuteCore()
        {
            JsonActiveProcess(this.oldJson);
        }

        private void JsonActiveProcess(string json)
        {
            // The control is found from the ID inside the JSON itself and updated from the whole
            // JSON. A missing editor, a null deserialization result or an unknown control makes
            // the call do nothing.
            ControlManager manager = this.editorDocument.FindEditor(this.deviceId)?.Control.ControlManager;
            if (manager != null)
            {
                var apData = JsonHelper.Deserialize<ApBaseData>(json);
                if (apData != null)
                {
                    manager.GetApViewModelControl(apData.ID)?.UpdatePropertyFromJson(json);
                }
            }
        }
    }
}

/*
 * Undoable command that renames and recolors a signal flag of a workflow model. The constructor
 * saves the flag's current state into a persistent snapshot. ExecuteCore finds the flag by the
 * snapshot's ID and writes the new name and color. UnExecuteCore writes the snapshot's name and
 * color back. Both throw InvalidOperationException when the model has no flag with that ID.
 */
using System;
using Sympholight.Rendering;
using SympholightCore.Rendering.Data;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Model;

namespace Sympholight.Undo.Workflow
{
    /// <summary>
    /// Command change a signal flag.
    /// </summary>
    public class ChangeSignalFlagCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly PersistentWorkflowSignalFlag signalFlag;
        private readonly ProPhotoColor newColor;
        private readonly string newName;

        public ChangeSignalFlagCommand(DesignTimeWorkflowModel model, SignalFlag signalFlag, string newName, ProPhotoColor newColor, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (signalFlag == null)
            {
                throw new ArgumentNullException(nameof(signalFlag));
            }

            // An empty name is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException(nameof(newName));
            }

            this.AllowToMergeWithPrevious = false;
            this.workflowModel = model;
            this.newColor = newColor;
            this.newName = newName;

            this.signalFlag = new PersistentWorkflowSignalFlag();
            signalFlag.SavePersistentSignalFlag(this.signalFlag);

            // Falls back to the flag's current color as an HTML string when the snapshot has none,
            // so undo can rebuild a ProPhotoColor from it.
            if (string.IsNullOrEmpty(this.signalFlag.Color))
            {
                this.signalFlag.Color = signalFlag.Color.ToHtmlString();
            }
        }

        public override string GetUndoDescription()
        {
            return "Change signal flag";
        }

        public override string GetRedoDescription()
        {
            return "Set signal flag properties";
        }

        protected override void ExecuteCore()
        {
            var flag = this.workflowModel.GetSignalFlag(this.signalFlag.Id);
            if (flag != null)
            {
                flag.Color = this.newColor;
                flag.Name = this.newName;
            }
            else
            {
                throw new InvalidOperationException("Could not find signal flag with specified Id.");
            }
        }

        protected override void UnExecuteCore()
        {
            var flag = this.workflowModel.GetSignalFlag(this.signalFlag.Id);
            if (flag != null)
            {
                // The color is parsed back from the stored string, while the name comes straight
                // from the snapshot.
                flag.Color = new ProPhotoColor(this.signalFlag.Color);
                flag.Name = this.signalFlag.Name;
            }
            else
            {
                throw new InvalidOperationException("Could not find signal flag with specified Id.");
            }
        }
    }
}

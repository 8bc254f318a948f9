/*
 * Undoable command that sets a workflow block's collaboration instance ID and, on undo, restores
 * the ID the block had when the command was built. The block is kept only by its ID and looked up
 * in the model on every run. The command therefore acts on whatever block object the model holds
 * under that ID, and it throws InvalidOperationException if there is none.
 */
using System;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Model;
using WaveEngine.Common.Math;

namespace Sympholight.Undo.Workflow
{
    /// <summary>
    /// Command to change the collaboration instance of a block on a workflow model.
    /// </summary>
    public class ChangeBlockCollaborationInstanceCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel model;
        private readonly Guid blockId;
        private readonly Guid newCollaborationInstanceId;
        private readonly Guid backupCollaborationInstanceId;

        public ChangeBlockCollaborationInstanceCommand(DesignTimeWorkflowModel model, DesignTimeBlock block, Guid newCollaborationInstanceId, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (block == null)
            {
                throw new ArgumentNullException(nameof(block));
            }

            // This command is never merged with a preceding one, so each change is its own undo
            // step.
            this.AllowToMergeWithPrevious = false;
            this.model = model;
            this.blockId = block.Id;
            this.newCollaborationInstanceId = newCollaborationInstanceId;
            // Captured at construction, so the command has to be built before the block is
            // changed.
            this.backupCollaborationInstanceId = block.CollaborationInstance;
        }

        public override string GetUndoDescription()
        {
            return "Change collaboration instance";
        }

        public override string GetRedoDescription()
        {
            return "Set collaboration instance";
        }

        protected override void ExecuteCore()
        {
            var block = this.model.FindBlockByBlockId(this.blockId);
            if (block != null)
            {
                block.CollaborationInstance = this.newCollaborationInstanceId;
            }
            else
            {
                throw new InvalidOperationException("Could not find block with specified Id.");
            }
        }

        protected override void UnExecuteCore()
        {
            var block = this.model.FindBlockByBlockId(this.blockId);
            if (block != null)
            {
                block.CollaborationInstance = this.backupCollaborationInstanceId;
            }
            else
            {
                throw new InvalidOperationException("Could not find block with specified Id.");
            }
        }
    }
}

/*
 * Undoable commands for workflow blocks: one sets a block's display name, position and schedule
 * mode, the other sets the value of one block property. Both keep only IDs and identifiers, look
 * the target up in the model on every run, and throw InvalidOperationException when it is gone.
 * ChangeBlockCommand can also absorb following ChangeBlockCommands created under the same merge
 * handle. It collects their positions so that a run of moves becomes one undo step.
 */
using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Model;

namespace Sympholight.Undo.Workflow
{
    /// <summary>
    /// Command to change the position and display name of a block on a workflow model.
    /// </summary>
    public class ChangeBlockCommand : AbstractCommand
    {
        /// <summary>
        /// Shared by all instances. Each command copies it at construction, and
        /// IncrementMergeHandle starts a new group, so later commands no longer match earlier ones.
        /// </summary>
        static int mergeHandle = 0;

        private readonly int backupMergeHandle;
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly PersistentWorkflowBlock backupBlock;
        private readonly string newDisplayName;
        /// <summary>
        /// Not readonly because TryToMerge overwrites them with the positions of absorbed commands
        /// for the same block.
        /// </summary>
        private double newPosX;
        private double newPosY;
        private readonly WorkflowScheduleModes newScheduleMode;
        /// <summary>
        /// Maps the IDs of other blocks moved within the same merge group to their target and
        /// original positions. It is created only when merging is allowed and stays null otherwise.
        /// </summary>
        private readonly Dictionary<Guid, BlockValues> mergingBlockValues;

        public ChangeBlockCommand(DesignTimeWorkflowModel model, DesignTimeBlock block, string newDisplayName, double newPosX, double newPosY, WorkflowScheduleModes newScheduleMode, CommandManager.FocusDelegate focus, bool allowMergeWithPrevious = false) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (block == null)
            {
                throw new ArgumentNullException(nameof(block));
            }

            if (newDisplayName == null)
            {
                throw new ArgumentNullException(nameof(newDisplayName));
            }

            this.workflowModel = model;
            this.newDisplayName = newDisplayName;
            this.newPosX = newPosX;
            this.newPosY = newPosY;
            this.newScheduleMode = newScheduleMode;

            // Snapshot of the block before the change. Undo writes these values back, and its Id
            // is the key for every lookup.
            this.backupBlock = new PersistentWorkflowBlock
            {
                Id = block.Id,
                DisplayName = block.DisplayName,
                PosX = block.X,
                PosY = block.Y,
                ScheduleMode = block.ScheduleMode
            };

            this.AllowToMergeWithPrevious = allowMergeWithPrevious;
            if (this.AllowToMergeWithPrevious)
            {
                this.mergingBlockValues = new Dictionary<Guid, BlockValues>();

            }

            this.backupMergeHandle = mergeHandle;
        }

        public static void IncrementMergeHandle()
        {
            mergeHandle += 1;
        }

        /// <summary>
        /// Absorbs the following command only if this one allows merging and both carry the same
        /// merge handle. For the same block only the position is taken over, so the display name
        /// and schedule mode stay those of this command. Example: this command moves block A from
        /// (0,0) to (10,0), and a following one moves A to (20,0); the target becomes (20,0) while
        /// undo still goes to (0,0). A following move of block B from (5,5) to (8,5) adds an entry
        /// with X=8, Y=5, BackupX=5, BackupY=5.
        /// </summary>
        public override bool TryToMerge(ICommand followingCommand)
        {
            if (this.AllowToMergeWithPrevious)
            {
                var changeBlockCommand = followingCommand as ChangeBlockCommand;
                if ((changeBlockCommand != null) &&
                    (changeBlockCommand.backupMergeHandle == this.backupMergeHandle))
                {
                    // only merge if target model is identical
                    if (changeBlockCommand.workflowModel == this.workflowModel)
                    {
                        if (changeBlockCommand.backupBlock.Id == this.backupBlock.Id)
                        {
                            this.newPosX = changeBlockCommand.newPosX;
                            this.newPosY = changeBlockCommand.newPosY;
                        }
                        else
                        {
                            BlockValues blockValues;
                            if (this.mergingBlockValues.TryGetValue(changeBlockCommand.backupBlock.Id, out blockValues))
                            {
                                blockValues.X = changeBlockCommand.newPosX;
                                blockValues.Y = changeBlockCommand.newPosY;
                            }
                            else
                            {
                                this.mergingBlockValues.Add(changeBlockCommand.backupBlock.Id, new BlockValues(changeBlockCommand.newPosX, changeBlockCommand.newPosY, changeBlockCommand.backupBlock.PosX, changeBlockCommand.backupBlock.PosY));
                            }
                        }
                    }

                    // Returns true whenever the handle matches, also when the models differ. In
                    // that case nothing from the following command is copied.
                    return true;
                }
            }

            return false;
        }

        public override string GetUndoDescription()
        {
            return "Change block";
        }

        public override string GetRedoDescription()
        {
            return "Set block properties";
        }

        protected override void ExecuteCore()
        {
            var block = this.workflowModel.FindBlockByBlockId(this.backupBlock.Id);
            if (block != null)
            {
                block.DisplayName = this.newDisplayName;
                block.X = this.newPosX;
                block.Y = this.newPosY;
                block.ScheduleMode = this.newScheduleMode;
            }
            else
            {
                throw new InvalidOperationException($"Could not find block with id {this.backupBlock.Id}");
            }

            // Blocks absorbed from merged commands are moved after the main block. A missing one
            // throws, and by then the main block has already been changed.
            if (this.AllowToMergeWithPrevious)
            {
                foreach (var blockValue in this.mergingBlockValues)
                {
                    block = this.workflowModel.FindBlockByBlockId(blockValue.Key);
                    if (block != null)
                    {
                        block.X = blockValue.Value.X;
                        block.Y = blockValue.Value.Y;
                    }
                    else
                    {
                        throw new InvalidOperationException($"Could not find block with id {blockValue.Key}");
                    }
                }
               
            }
        }

        protected override void UnExecuteCore()
        {
            var block = this.workflowModel.FindBlockByBlockId(this.backupBlock.Id);
            if (block != null)
            {
                block.DisplayName = this.backupBlock.DisplayName;
                block.X = this.backupBlock.PosX;
                block.Y = this.backupBlock.PosY;
                block.ScheduleMode = this.backupBlock.ScheduleMode;
            }
            else
            {
                throw new InvalidOperationException($"Could not find block with id {this.backupBlock.Id}");
            }

            // Each absorbed block goes back to the position it had before the first merged command
            // that moved it, because later merges update only X and Y.
            if (this.AllowToMergeWithPrevious)
            {
                foreach (var blockValue in this.mergingBlockValues)
                {
                    block = this.workflowModel.FindBlockByBlockId(blockValue.Key);
                    if (block != null)
                    {
                        block.X = blockValue.Value.BackupX;
                        block.Y = blockValue.Value.BackupY;

                    }
                    else
                    {
                        throw new InvalidOperationException($"Could not find block with id {blockValue.Key}");
                    }
                }
            }
        }

        /// <summary>
        /// Holds an absorbed block's target position, which later merges update, and its position
        /// before the group, which is fixed at the first merge.
        /// </summary>
        private sealed class BlockValues
        {
            public double X;
            public double Y;
            public readonly double BackupX;
            public readonly double BackupY;

            public BlockValues(double X, double Y, double backupX, double backupY)
            {
                this.X = X;
                this.Y = Y;
                this.BackupX = backupX;
                this.BackupY = backupY;
            }
        }
    }
    
    /// <summary>
    /// Command to change the standard (design time) value of a block property on a workflow model.
    /// </summary>
    public class ChangeBlockPropertyStandardValueCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly Guid blockId;
        private readonly string propertyIdentifier;
        private readonly object newValue;
        private readonly object backupValue;

        public ChangeBlockPropertyStandardValueCommand(DesignTimeWorkflowModel model, DesignTimeBlockProperty property, object newValue, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            this.AllowToMergeWithPrevious = false;
            this.workflowModel = model;
            // Stores the owner block's ID and the property identifier rather than the property, so
            // each run finds the property again in the model.
            this.blockId = property.Owner.Id;
            this.propertyIdentifier = property.Identifier;
            this.newValue = newValue;
            // The previous value is taken at construction, and undo restores it regardless of any
            // later changes.
            this.backupValue = property.Value;
        }

        public override string GetUndoDescription()
        {
            return "Change property standard value";
        }

        public override string GetRedoDescription()
        {
            return "Set standard value";
        }

        protected override void ExecuteCore()
        {
            var property = this.workflowModel.FindBlockByBlockId(this.blockId)?.FindPropertyByIdentifier(this.propertyIdentifier);

            if (property != null)
            {
                property.Value = this.newValue;
            }
            else
            {
                throw new InvalidOperationException($"Could not find block property with identifier '{this.propertyIdentifier}'");
            }
        }

        protected override void UnExecuteCore()
        {
            var property = this.workflowModel.FindBlockByBlockId(this.blockId)?.FindPropertyByIdentifier(this.propertyIdentifier);
            if (property != null)
            {
                property.Value = this.backupValue;
            }
            else
            {
                throw new InvalidOperationException($"Could not find block property with identifier '{this.propertyIdentifier}'");
            }
        }
    }
}

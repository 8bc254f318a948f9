/*
 * Adds one block of a given type to a workflow model as an undoable command, and removes it again
 * on undo. The target is the registered model with the edited id, or the general model when none
 * is found, looked up anew on each call. The first execute creates the block from its type and
 * position. Undo snapshots the block and its connections, removes it, and writes back the dirty
 * flag read at construction. A later execute rebuilds the block from that snapshot and reconnects
 * the connections whose other block still exists.
 */
using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    public sealed class CreateDesignTimeBlockCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel model;
        private readonly IBlockType type;
        private readonly double positionX;
        private readonly double positionY;
        private readonly Guid tabView;
        private readonly string targetId;
        private readonly WorkflowScheduleModes orbitScheduleMode;
        private readonly Guid orbitScheduleInstance;
        private readonly List<PersistentWorkflowConnection> connections;
        private readonly Guid editedModelId;
        /// <summary>
        /// Dirty flag of the target model before the block was added; undo writes it back.
        /// </summary>
        private readonly bool dirty;

        /// <summary>
        /// Starts as the requested id and is replaced by the id of the block actually created or
        /// loaded, which undo uses to find it.
        /// </summary>
        private Guid blockId;
        /// <summary>
        /// Null until the first undo; once set, execute takes the reload path.
        /// </summary>
        private PersistentWorkflowBlock persistent;

        public CreateDesignTimeBlockCommand(
            Guid blockId, 
            Guid modelId,
            IDesignTimeWorkflowModel generalModel, 
            IBlockType type, 
            double posX, 
            double posY,
            Guid tabView, 
            string targetId,
            WorkflowScheduleModes scheduleMode,
            Guid scheduleInstance, 
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.model = generalModel;
            this.editedModelId = modelId;
            this.type = type;
            this.positionY = posY;
            this.positionX = posX;
            this.tabView = tabView;
            this.targetId = targetId;
            this.orbitScheduleMode = scheduleMode;
            this.orbitScheduleInstance = scheduleInstance;
            this.blockId = blockId;

            this.connections = new List<PersistentWorkflowConnection>();

            IDesignTimeWorkflowModel registeredModel = this.model.FindRegisteredModel(this.editedModelId) ?? this.model;
            // The cast throws InvalidCastException if the model does not implement IEditableModel.
            this.dirty = ((Torverex.Scripting.Compatibility.IEditableModel)registeredModel).IsDirty;
        }

        #region AbstractCommand2 overrides

        public override string GetUndoDescription()
        {
            return "Add" + " block";
        }

        public override string GetRedoDescription()
        {
            return "Remove" + " block";
        }

        protected override void ExecuteCore()
        {
            string target = this.targetId;

            IDesignTimeWorkflowModel registeredModel = this.model.FindRegisteredModel(this.editedModelId) ?? this.model;

            if (this.persistent == null)
            {
                // An empty requested id is replaced by a new Guid; otherwise the block takes the
                // requested id.
                IDesignTimeBlock block = registeredModel.CreateDesignTimeBlock(this.type, this.positionX, this.positionY, this.tabView, target, this.blockId.Equals(Guid.Empty) ? Guid.NewGuid() : this.blockId, this.orbitScheduleMode, this.orbitScheduleInstance);
                this.blockId = block.Id;

                // This is a work-around to force a re-evaluation of target-chips to if there is only one that it gets the new name instead of the old
                if (block.TargetDisplayName != null)
                {
                    string name = block.TargetDisplayName;
                    block.TargetDisplayName = String.Empty;
                    block.TargetDisplayName = name;
                }
            }
            else
            {
                // Rebuilds the block removed by undo from its snapshot.
                IDesignTimeBlock block = PersistentModelReader.LoadPersistentBlock(registeredModel, this.persistent, true);
                this.blockId = block.Id;
                // This is a work-around to force a re-evaluation of target-chips to if there is only one that it gets the new name instead of the old
                if (block.TargetDisplayName != null)
                {
                    string name = block.TargetDisplayName;
                    block.TargetDisplayName = String.Empty;
                    block.TargetDisplayName = name;
                }

                // Each saved connection names this block on one side; the port on this block and
                // the port on the other block are looked up by identifier.
                for (int i = 0; i < this.connections.Count; i += 1)
                {
                    PersistentWorkflowConnection conn = this.connections[i];
                    IDesignTimePort inPort = null;
                    IDesignTimePort outPort = null;

                    if (conn.InBlockId == this.blockId)
                    {
                        inPort = block.FindPortByIdentifier(conn.InPortIdentifier);
                        IDesignTimeBlock target_block = registeredModel.FindBlockByBlockId(conn.OutBlockId);
                        if (target_block != null)
                        {
                            outPort = target_block.FindPortByIdentifier(conn.OutPortIdentifier);
                        }
                    }
                    else if (conn.OutBlockId == this.blockId)
                    {
                        outPort = block.FindPortByIdentifier(conn.OutPortIdentifier);
                        IDesignTimeBlock target_block = registeredModel.FindBlockByBlockId(conn.InBlockId);
                        if (target_block != null)
                        {
                            inPort = target_block.FindPortByIdentifier(conn.InPortIdentifier);
                        }
                    }

                    // A connection is skipped without error if its other block or either port is
                    // gone, for example when the block at the other end was deleted in the
                    // meantime.
                    if (inPort != null && outPort != null)
                    {
                        inPort.Connect(outPort);
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            HashSet<IDesignTimeConnection> connectionsSet = new HashSet<IDesignTimeConnection>();
            IDesignTimeWorkflowModel registeredModel = this.model.FindRegisteredModel(this.editedModelId) ?? this.model;
            IDesignTimeBlock block = registeredModel.FindBlockByBlockId(this.blockId);

            if (block == null)
            {
                throw new InvalidOperationException(String.Format("Cannot find a block with blockId '{0}'.", this.blockId));
            }

            // The snapshot is taken before removal, while the block still has its connections,
            // which end up in connectionsSet.
            this.persistent = PersistentModelWriter.SavePersistentBlock(block, connectionsSet);

            // Cleared so that each undo keeps only the connections of the latest snapshot.
            this.connections.Clear();
            foreach (IDesignTimeConnection conn in connectionsSet)
            {
                this.connections.Add(PersistentModelWriter.SavePersistentConnection(conn));
            }

            // The block is removed only after saving, so the next execute can rebuild it from
            // persistent.
            registeredModel.RemoveDesignTimeBlock(block);

            // restore the dirty state
            ((Torverex.Scripting.Compatibility.IEditableModel)registeredModel).IsDirty = this.dirty;
        }

        #endregion
    }
}

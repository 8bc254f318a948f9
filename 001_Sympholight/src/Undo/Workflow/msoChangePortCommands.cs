/*
 * Undoable commands that change a data port's mode, a data port's data type, or a block property's
 * data type. Each keeps the block ID and the port or property identifier and resolves the target
 * in the model on every run. Each throws InvalidOperationException when the target is missing or,
 * for ports, is not a DesignTimeDataPort. The data type commands also snapshot the owning block
 * before the change, and for ports the port and its connections too. Their undo sets the old type
 * back, then reloads those snapshots and, for ports, reconnects.
 */
using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace Sympholight.Undo.Workflow
{
    /// <summary>
    /// Command to change a port mode.
    /// </summary>
    public class ChangePortModeCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly Guid blockId;
        private readonly string portIdentifier;
        private readonly PortMode newPortMode;
        private readonly PortMode backupPortMode;

        public ChangePortModeCommand(DesignTimeWorkflowModel model, DesignTimeDataPort port, PortMode newPortMode, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (port == null)
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.AllowToMergeWithPrevious = false;
            this.workflowModel = model;
            this.blockId = port.Owner.Id;
            this.portIdentifier = port.Identifier;
            this.newPortMode = newPortMode;
            // The previous mode is captured at construction, and undo writes it back.
            this.backupPortMode = port.CurrentPortMode;
        }

        public override string GetUndoDescription()
        {
            return "Change property mode";
        }

        public override string GetRedoDescription()
        {
            return "Set property mode";
        }

        protected override void ExecuteCore()
        {
            // The as-cast turns a port that exists but is not a data port into null, which is then
            // reported as not found.
            var port = this.workflowModel.FindBlockByBlockId(this.blockId)?.FindPortByIdentifier(this.portIdentifier) as DesignTimeDataPort;
            if (port != null)
            {
                port.CurrentPortMode = this.newPortMode;
            }
            else
            {
                throw new InvalidOperationException($"Could not find port with identifier '{this.portIdentifier}'");
            }
        }

        protected override void UnExecuteCore()
        {
            var port = this.workflowModel.FindBlockByBlockId(this.blockId)?.FindPortByIdentifier(this.portIdentifier) as DesignTimeDataPort;
            if (port != null)
            {
                port.CurrentPortMode = this.backupPortMode;
            }
            else
            {
                throw new InvalidOperationException($"Could not find port with identifier '{this.portIdentifier}'");
            }
        }
    }

    /// <summary>
    /// Command to change the data type of a port.
    /// </summary>
    public class ChangePortDataTypeCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly Guid blockId;
        private readonly string portIdentifier;
        private readonly BlockDataType newPortType;
        private readonly BlockDataType backupPortType;

        /// <summary>
        /// Taken at construction so that undo can reload the block, the port and the port's
        /// connections as they were before the type change.
        /// </summary>
        private readonly PersistentWorkflowBlock backupBlock;
        private readonly PersistentWorkflowPort backupPort;
        private readonly List<PersistentWorkflowConnection> backupPortConnections;

        /// <summary>
        /// Everything undo needs is captured here, so the command has to be built while the port
        /// still has its old type and connections.
        /// </summary>
        public ChangePortDataTypeCommand(DesignTimeWorkflowModel model, DesignTimeDataPort port, BlockDataType newPortType, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (port == null)
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.AllowToMergeWithPrevious = false;
            this.workflowModel = model;
            this.blockId = port.Owner.Id;
            this.portIdentifier = port.Identifier;
            this.newPortType = newPortType;
            this.backupPortType = port.CurrentDataType;

            // SavePersistentBlock takes a connection set. This set is local and the command does
            // not keep it.
            HashSet<DesignTimeConnection> connections = new HashSet<DesignTimeConnection>();

            this.backupBlock = new PersistentWorkflowBlock();
            port.Owner.SavePersistentBlock(this.backupBlock, connections);

            this.backupPort = new PersistentWorkflowPort();
            this.backupPortConnections = new List<PersistentWorkflowConnection>();

            port.SavePersistentPort(this.backupPort);
            // Stores one persistent record per connection on the port. Each record holds both
            // endpoints' block IDs and port identifiers plus its signal flag ID.
            for (int i = 0; i < port.Connections.Count; i++)
            {
                DesignTimeConnection c = port.Connections[i];
                PersistentWorkflowConnection pc = new PersistentWorkflowConnection();
                c.SavePersistentConnection(pc);
                this.backupPortConnections.Add(pc);
            }
        }

        public override string GetUndoDescription()
        {
            return "Change port data type";
        }

        public override string GetRedoDescription()
        {
            return "Set port data type";
        }

        protected override void ExecuteCore()
        {
            var port = this.workflowModel.FindBlockByBlockId(this.blockId)?.FindPortByIdentifier(this.portIdentifier) as DesignTimeDataPort;
            if (port != null)
            {
                // Redo only sets the new type and does not touch the snapshots.
                port.CurrentDataType = this.newPortType;
            }
            else
            {
                throw new InvalidOperationException($"Could not find port with identifier '{this.portIdentifier}'");
            }
        }

        /// <summary>
        /// The order matters: the old data type is set first, then the block and port snapshots are
        /// loaded, then the saved connections are attached again, each with its saved signal flag
        /// ID.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var block = this.workflowModel.FindBlockByBlockId(this.blockId);
            var port = block?.FindPortByIdentifier(this.portIdentifier) as DesignTimeDataPort;

            if (port != null)
            {
                port.CurrentDataType = this.backupPortType;

                block.LoadPersistentBlock(this.backupBlock);
                port.LoadPersistentPort(this.backupPort);

                // Connections are rebuilt from the far end of each saved connection; on an output
                // port the matched port comes from the connection's in fields, otherwise from its
                // out fields.
                for (int i = 0; i < this.backupPortConnections.Count; i++)
                {
                    var bc = this.backupPortConnections[i];
                    var targetPort = port.Direction == PortDirection.Output
                        ? this.FindPortOnTargetModel(bc.InBlockId, bc.InPortIdentifier)
                        : this.FindPortOnTargetModel(bc.OutBlockId, bc.OutPortIdentifier);

                    // Example: an output port with a saved connection to block B's input "in1"
                    // looks up B's "in1" in the model and connects to it.
                    port.Connect(targetPort, bc.SignalFlagId);
                }
            }
            else
            {
                throw new InvalidOperationException($"Could not find port with identifier '{this.portIdentifier}'");
            }
        }

        private DesignTimePort FindPortOnTargetModel(Guid blockId, string portIdentifier)
        {
            // Resolves the port by block ID and identifier in the model the command was created
            // with.
            return this.workflowModel.FindBlockByBlockId(blockId).FindPortByIdentifier(portIdentifier);
        }
    }
    
    /// <summary>
    /// Command to change the data type of a property.
    /// </summary>
    public class ChangePropertyDataTypeCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly Guid blockId;
        private readonly string propertyIdentifier;
        private readonly BlockDataType newPropertyType;
        private readonly BlockDataType backupPropertyType;
        private readonly PersistentWorkflowBlock backupBlock;

        public ChangePropertyDataTypeCommand(DesignTimeWorkflowModel model, DesignTimeBlockProperty property, BlockDataType newPropertyType, CommandManager.FocusDelegate focus) : base(focus)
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
            this.blockId = property.Owner.Id;
            this.propertyIdentifier = property.Identifier;
            this.newPropertyType = newPropertyType;
            // The previous data type is captured at construction, at the same moment as the block
            // snapshot below.
            this.backupPropertyType = property.CurrentDataType;

            // The connection set is only passed to SavePersistentBlock; the command keeps only the
            // block snapshot.
            HashSet<DesignTimeConnection> connections = new HashSet<DesignTimeConnection>();
            this.backupBlock = new PersistentWorkflowBlock();
            property.Owner.SavePersistentBlock(this.backupBlock, connections);
        }

        public override string GetUndoDescription()
        {
            return "Change property data type";
        }

        public override string GetRedoDescription()
        {
            return "Set property data type";
        }

        protected override void ExecuteCore()
        {
            var property = this.workflowModel.FindBlockByBlockId(this.blockId)?.FindPropertyByIdentifier(this.propertyIdentifier);

            if (property != null)
            {
                property.CurrentDataType = this.newPropertyType;
            }
            else
            {
                throw new InvalidOperationException($"Could not find block property with identifier '{this.propertyIdentifier}'");
            }
        }

        protected override void UnExecuteCore()
        {
            var block = this.workflowModel.FindBlockByBlockId(this.blockId);
            var property = block?.FindPropertyByIdentifier(this.propertyIdentifier);
            if (property != null)
            {
                property.CurrentDataType = this.backupPropertyType;
                // The old type is set before the block snapshot is loaded, the same order as for
                // ports. No connections are restored here.
                block.LoadPersistentBlock(this.backupBlock);
            }
            else
            {
                throw new InvalidOperationException($"Could not find block property with identifier '{this.propertyIdentifier}'");
            }
        }
    }
}

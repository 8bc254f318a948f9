using System;
using System.Collections.Generic;
using Torverex.Scripting.Compatibility;
using log4net;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the data type of a property in the design time model of the workflow.
    /// </summary>
    public class ChangePropertyDataTypeCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockId;
        private readonly string _propertyIdentifier;
        private readonly IBlockDataType _newPropertyType;
        private readonly IBlockDataType _oldPropertyType;

        /// <summary>
        /// A snapshot of the owning block, taken before the type change, so undo can restore ports
        /// that the new type may add, remove or reset.
        /// </summary>
        private readonly PersistentWorkflowBlock _oldPersistentBlock;
        /// <summary>
        /// Holds the connections of every port on the block, not just one, because a property type
        /// change can alter any of its ports.
        /// </summary>
        private readonly List<PersistentWorkflowConnection> _oldPersistentConnections;
        /// <summary>
        /// Holds at most one flag per port, always the first, to match how the flags are restored.
        /// </summary>
        private readonly List<PersistentWorkflowSignalFlag> _oldPersistentSignalFlags; 

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePropertyDataTypeCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="property">The property.</param>
        /// <param name="newPropertyType">New type of the port.</param>
        /// <param name="focus">The focus.</param>
        public ChangePropertyDataTypeCommand(IDesignTimeWorkflowModel model, IDesignTimeBlockProperty property, IBlockDataType newPropertyType, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (property == null) throw new ArgumentNullException("property");

            AllowToMergeWithPrevious = true;
            this._model = model;
            this._blockId = property.Owner.Id;
            this._propertyIdentifier = property.Identifier;
            this._newPropertyType = newPropertyType;
            this._oldPropertyType = property.CurrentDataType;

            // These two lists are set here before the block snapshot is taken; the connection list
            // is then created again two lines below.
            this._oldPersistentConnections = new List<PersistentWorkflowConnection>();
            this._oldPersistentSignalFlags = new List<PersistentWorkflowSignalFlag>();

            // The old state with all connections and the signal flags
            HashSet<IDesignTimeConnection> handledConnections = new HashSet<IDesignTimeConnection>();
            // A new, empty set, so the block snapshot is not limited by connections handled by
            // other commands.
            this._oldPersistentBlock = PersistentModelWriter.SavePersistentBlock(property.Owner, handledConnections);
            this._oldPersistentConnections = new List<PersistentWorkflowConnection>();

            for (int i = 0; i < property.Owner.Ports.Count; i++)
            {
                IDesignTimePort port = property.Owner.Ports[i];
                for (int j = 0; j < port.Connections.Count; j++)
                {
                    IDesignTimeConnection connection = port.Connections[j];
                    // A connection between two ports of the same block is saved twice, once from
                    // each end.
                    this._oldPersistentConnections.Add(PersistentModelWriter.SavePersistentConnection(connection));
                }

                if (port.SignalFlags.Count > 0)
                {
                    // Unlike the port data-type command, this saves flags from input ports as well
                    // as output ports.
                    this._oldPersistentSignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(this._model.GetSignalFlag(port.SignalFlags[0])));
                }
            }
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销属性数据类型修改";
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Excute" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Excute" operation of execution.</returns>
        public override string GetRedoDescription()
        {
            return "重做属性数据类型修改";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimeBlockProperty property = newBlock == null ? null : newBlock.FindPropertyByIdentifier(this._propertyIdentifier);
            if (property != null)
            {
                // Execute does not remove signal flags; it only sets the type, and any flag
                // removal is left to the model.
                property.CurrentDataType = this._newPropertyType;
            }
            else
            {
                throw new InvalidOperationException("Property not found with Identifier: " + this._propertyIdentifier);
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimeBlockProperty property = newBlock == null ? null : newBlock.FindPropertyByIdentifier(this._propertyIdentifier);
            if (property != null)
            {
                //Restore the signal flags
                for (int j = 0; j < this._oldPersistentSignalFlags.Count; j++)
                {
                    PersistentWorkflowSignalFlag signalFlag = this._oldPersistentSignalFlags[j];
                    // Flags are reloaded first so that the reconnections further down can point to
                    // flag ids that exist again.
                    PersistentModelReader.LoadPersistentSignalFlag(this._model, signalFlag, new List<IDesignTimePort>());
                }

                // The old type is set before the snapshot is reloaded, so the snapshot is applied
                // to ports of the matching type.
                property.CurrentDataType = this._oldPropertyType;
                // reload old state
                newBlock.LoadPersistentBlock(this._oldPersistentBlock, null, true);

                // Reconnect
                for (int i = 0; i < this._oldPersistentConnections.Count; i++)
                {
                    PersistentWorkflowConnection con = this._oldPersistentConnections[i];
                    IDesignTimePort port = null;
                    // The block's own side of each saved connection decides which local port is
                    // reconnected; for a connection from the block to itself, only the in-side is
                    // used.
                    if (con.InBlockId.Equals(this._oldPersistentBlock.Id))
                    {
                        port = newBlock.FindPortByIdentifier(con.InPortIdentifier);
                    }
                    else if (con.OutBlockId.Equals(this._oldPersistentBlock.Id))
                    {
                        port = newBlock.FindPortByIdentifier(con.OutPortIdentifier);
                    }
                    // A connection whose port is not on the reloaded block is skipped without an
                    // error.
                    if(port != null)
                    {
                        // The other end is the saved out-side for an input port and the saved
                        // in-side for an output port.
                        IDesignTimePort sourcePort = (port.Direction == PortDirection.In) ? this.findPortById(con.OutBlockId, con.OutPortIdentifier) : this.findPortById(con.InBlockId, con.InPortIdentifier);
                        port.Connect(sourcePort, con.SignalFlagId);    
                    }
                    
                }
            }
            else
            {
                throw new InvalidOperationException("未找到使用以下标识符的属性：" + this._propertyIdentifier);
            }
        }

        private IDesignTimePort findPortById(Guid blockId, string portId)
        {
            // Throws a NullReferenceException if the other block has been removed.
            return this._model.FindBlockByBlockId(blockId).FindPortByIdentifier(portId);
        }
    }
}

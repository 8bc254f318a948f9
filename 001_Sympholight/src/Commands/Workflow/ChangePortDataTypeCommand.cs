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
    /// This command can change the data type of a port in the design time model of the workflow.
    /// </summary>
    public class ChangePortDataTypeCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockId;
        private readonly string _portIdentifier;
        private readonly IBlockDataType _newPortType;
        private readonly IBlockDataType _oldPortType;

        /// <summary>
        /// A snapshot of the whole owning block, taken before the type changes, so undo can reload
        /// ports and values that the new type may reset.
        /// </summary>
        private readonly PersistentWorkflowBlock _oldPersistentBlock;
        /// <summary>
        /// Only the connections of this one port are saved; connections on the block's other ports
        /// are not reconnected by undo.
        /// </summary>
        private readonly List<PersistentWorkflowConnection> _oldPersistentConnections;
        /// <summary>
        /// Only the first signal flag of an output port is saved and restored.
        /// </summary>
        private readonly PersistentWorkflowSignalFlag _oldSignalFlag;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePortDataTypeCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="port">The port.</param>
        /// <param name="newPortType">New type of the port.</param>
        /// <param name="focus">The focus.</param>
        public ChangePortDataTypeCommand(IDesignTimeWorkflowModel model, IDesignTimeDataPort port, IBlockDataType newPortType, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (port == null) throw new ArgumentNullException("port");

            // Lets this change merge with the previous command.
            AllowToMergeWithPrevious = true;
            this._model = model;
            this._blockId = port.Owner.Id;
            this._portIdentifier = port.Identifier;
            this._newPortType = newPortType;
            this._oldPortType = port.CurrentDataType;

            // The old state with all connections and the signal flags
            HashSet<IDesignTimeConnection> handledConnections = new HashSet<IDesignTimeConnection>();
            // Each command gets a new, empty set, so the block snapshot is never limited by
            // connections handled somewhere else.
            this._oldPersistentBlock = PersistentModelWriter.SavePersistentBlock(port.Owner, handledConnections);
            this._oldPersistentConnections = new List<PersistentWorkflowConnection>();
            for (int i = 0; i < port.Connections.Count; i++)
            {
                IDesignTimeConnection connection = port.Connections[i];
                this._oldPersistentConnections.Add(PersistentModelWriter.SavePersistentConnection(connection));
            }

            //If the port is an output and did have a signalflag
            if (port.Direction == PortDirection.Out && (port.SignalFlags.Count > 0))
            {
                // The flag must be saved here because execute removes it from the model.
                this._oldSignalFlag = PersistentModelWriter.SavePersistentSignalFlag(this._model.GetSignalFlag(port.SignalFlags[0]));
            }
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销端口数据类型修改";
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Excute" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Excute" operation of execution.</returns>
        public override string GetRedoDescription()
        {
            return "重做端口数据类型修改";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimeDataPort port = (newBlock == null ? null : newBlock.FindPortByIdentifier(this._portIdentifier)) as IDesignTimeDataPort;
            if (port != null)
            {
                // The type is set first and the signal flag is removed afterwards; undo does the
                // same steps in the reverse order.
                port.CurrentDataType = this._newPortType;
                // If the port is an output and did have a signalflag
                if (this._oldSignalFlag != null)
                {
                    this._model.RemoveSignalFlag(this._oldSignalFlag.Id);
                }
            }
            else
            {
                throw new InvalidOperationException("Parameter not found with Identifier: " + this._portIdentifier);
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimeDataPort port = (newBlock == null ? null : newBlock.FindPortByIdentifier(this._portIdentifier)) as IDesignTimeDataPort;
            if (port != null)
            {
                // If the port is an output and did have a signalflag
                if (this._oldSignalFlag != null)
                {
                    // The signal flag is restored before the block reload and the reconnections,
                    // so the flag id that reconnection passes in already exists in the model.
                    PersistentModelReader.LoadPersistentSignalFlag(_model, _oldSignalFlag, new List<IDesignTimePort>());
                }

                // The old type is set before the block snapshot is loaded, so the snapshot is
                // applied to ports of the matching type.
                port.CurrentDataType = this._oldPortType;
                // reload old state
                newBlock.LoadPersistentBlock(this._oldPersistentBlock, null, true);
                for(int i = 0; i < this._oldPersistentConnections.Count;i++)
                {
                    PersistentWorkflowConnection con = this._oldPersistentConnections[i];
                    // An input port connects to the saved out-side, and an output port to the
                    // saved in-side, so the other end of each saved connection is always the one
                    // that is looked up.
                    IDesignTimePort sourcePort = (port.Direction == PortDirection.In) ? this.findPortById(con.OutBlockId, con.OutPortIdentifier) : this.findPortById(con.InBlockId, con.InPortIdentifier);
                    // Each saved connection is made again with its original signal flag id.
                    port.Connect(sourcePort, con.SignalFlagId);
                }
            }
            else
            {
                throw new InvalidOperationException("Parameter not found with Identifier: " + this._portIdentifier);
            }
        }

        private IDesignTimePort findPortById(Guid blockId, string portId)
        {
            // Throws a NullReferenceException, not an InvalidOperationException, if the other
            // block has been removed.
            return this._model.FindBlockByBlockId(blockId).FindPortByIdentifier(portId);
        }
    }
}

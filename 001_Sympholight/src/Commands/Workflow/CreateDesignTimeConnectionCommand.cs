/*
 * Connects two ports of a workflow model as an undoable command. The constructor resolves the two
 * port view models to model ports and stores a block id and port identifier for each side,
 * choosing the sides by the direction of the first port. Execute connects only when no connection
 * is recorded and RequestConnect returns Yes; it then colors the connection and records a
 * snapshot. Undo disconnects using the snapshot's ids and clears it, so a later execute connects
 * anew. Blocks are always looked up through the registered model, or the general model if none
 * matches the edited id.
 */
using System;
using Torverex.Scripting.Compatibility;
using Sympholight.Workflow.ViewModel;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace Sympholight.Commands.Workflow
{
    public sealed class CreateDesignTimeConnectionCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel model;
        private readonly Guid editedModelId;

        private Guid inBlockId;
        private string inPortIdentifier;

        private Guid outBlockId;
        private string outPortIdentifier;

        /// <summary>
        /// Snapshot of the connection made; it is null before a successful execute and after undo,
        /// which is what CoreCanUnExecute tests.
        /// </summary>
        private PersistentWorkflowConnection persistent;
        /// <summary>
        /// When set, undo writes this data type back onto the out port and then clears it.
        /// </summary>
        private IBlockDataType resetDataType;
        /// <summary>
        /// Applied to the connection on execute; with the shorter constructor it keeps its default
        /// value.
        /// </summary>
        private System.Windows.Media.Color connectionColor;

        #region Constructors

        public CreateDesignTimeConnectionCommand(IDesignTimeWorkflowModel model, Guid modelId, PortViewModel port1ViewModel, PortViewModel port2ViewModel, System.Windows.Media.Color connectionColor, CommandManager.FocusDelegate focus)
            : this(model, modelId, port1ViewModel, port2ViewModel, focus)
        {
            this.connectionColor = connectionColor;
        }

        public CreateDesignTimeConnectionCommand(IDesignTimeWorkflowModel model, Guid modelId, PortViewModel port1ViewModel, PortViewModel port2ViewModel, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.model = model;
            this.editedModelId = modelId;

            IDesignTimeWorkflowModel registeredModel = this.model.FindRegisteredModel(this.editedModelId) ?? this.model;

            IDesignTimeBlock block1 = registeredModel.FindBlockByBlockId(port1ViewModel.Owner.Id);
            IDesignTimePort port1 = block1.FindPortByIdentifier(port1ViewModel.Id);

            IDesignTimeBlock block2 = registeredModel.FindBlockByBlockId(port2ViewModel.Owner.Id);
            IDesignTimePort port2 = block2.FindPortByIdentifier(port2ViewModel.Id);

            // Which port is stored as the in side depends only on port1's direction; for any other
            // direction the fields stay at their defaults.
            if (port1.Direction == PortDirection.Out)
            {
                // This should be prevented earlier on
                this.inBlockId = block1.Id;
                this.inPortIdentifier = port1.Identifier;

                this.outBlockId = block2.Id;
                this.outPortIdentifier = port2.Identifier;
            }
            else if (port1.Direction == PortDirection.In)
            {
                // This should be prevented earlier on as well
                this.inBlockId = block2.Id;
                this.inPortIdentifier = port2.Identifier;

                this.outBlockId = block1.Id;
                this.outPortIdentifier = port1.Identifier;
            }
        }

        #endregion

        #region AbstractCommand2 overrides

        public override string GetUndoDescription()
        {
            return "Create Connection";
        }

        public override string GetRedoDescription()
        {
            return "Remove Connection";
        }

        protected override void ExecuteCore()
        {
            IDesignTimePort inPort = this.FindPortByIdentifier(this.inBlockId, this.inPortIdentifier);
            IDesignTimePort outPort = this.FindPortByIdentifier(this.outBlockId, this.outPortIdentifier);

            if (inPort == null)
            {
                throw new InvalidOperationException(String.Format("Cannot find a port with Identifier '{0}' at block '{1}'.", this.inPortIdentifier, this.inBlockId));
            }

            if (outPort == null)
            {
                throw new InvalidOperationException(String.Format("Cannot find a port with Identifier '{0}' at block '{1}'.", this.outPortIdentifier, this.outBlockId));
            }

            if (this.persistent == null)
            {
                // If the ports refuse the connection, nothing changes and persistent stays null,
                // so the command cannot be undone.
                if (inPort.RequestConnect(outPort) == Connectable.Yes)
                {
                    IDesignTimeConnection conn = inPort.Connect(outPort);
                    // Only the red, green and blue channels are copied to the connection's color.
                    conn.Color = new ProPhotoColor(this.connectionColor.R, this.connectionColor.G, this.connectionColor.B);
                    // Undo takes its block ids and port identifiers from this snapshot, not from
                    // the constructor's fields.
                    this.persistent = PersistentModelWriter.SavePersistentConnection(conn);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            // Undo relies on the snapshot having been set by an earlier successful execute.
            IDesignTimePort inPort = this.FindPortByIdentifier(this.persistent.InBlockId, this.persistent.InPortIdentifier);
            if (inPort == null)
            {
                throw new InvalidOperationException(String.Format("Cannot find a port with Identifier '{0}' at block '{1}'.", this.persistent.InPortIdentifier, this.persistent.InBlockId));
            }

            IDesignTimePort outPort = this.FindPortByIdentifier(this.persistent.OutBlockId, this.persistent.OutPortIdentifier);
            if (outPort == null)
            {
                throw new InvalidOperationException(String.Format("Cannot find a port with Identifier '{0}' at block '{1}'.", this.persistent.OutPortIdentifier, this.persistent.OutBlockId));
            }

            inPort.Disconnect(outPort);

            if (this.resetDataType != null)
            {
                IDesignTimeDataPort outPortC = outPort as IDesignTimeDataPort;
                if (outPortC != null)
                {
                    outPortC.CurrentDataType = this.resetDataType;
                    this.resetDataType = null;
                }
            }

            // Delete the persistent version
            this.persistent = null;
        }

        protected override bool CoreCanExecute()
        {
            // Only checks that both ports can be found; whether they may connect is decided in
            // execute.
            IDesignTimePort port1 = this.FindPortByIdentifier(this.inBlockId, this.inPortIdentifier);
            IDesignTimePort port2 = this.FindPortByIdentifier(this.outBlockId, this.outPortIdentifier);

            return port1 != null && port2 != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return this.persistent != null;
        }

        #endregion

        #region	Helper methods

        /// <summary>
        /// A missing block gives a null port through the null-conditional call; execute turns that
        /// into an exception, and CoreCanExecute into false.
        /// </summary>
        private IDesignTimePort FindPortByIdentifier(Guid blockId, string identifier)
        {
            IDesignTimeBlock block = this.FindBlock(blockId);
            return block?.FindPortByIdentifier(identifier);
        }

        private IDesignTimeBlock FindBlock(Guid blockId)
        {
            IDesignTimeWorkflowModel registeredModel = this.model.FindRegisteredModel(this.editedModelId) ?? this.model;

            return registeredModel.FindBlockByBlockId(blockId);
        }

        #endregion
    }
}

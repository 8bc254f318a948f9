namespace Sympholight.Commands.Workflow
{
    using Torverex.Scripting.Compatibility;
    using log4net;
    using Sympholight.Commands;
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Persistence;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Signal flag creation command
    /// </summary>
    public class CreateSignalFlagCommand : AbstractCommand
    {
        /// <summary>
        /// Workflow model.
        /// </summary>
        private readonly IDesignTimeWorkflowModel generalModel;

        /// <summary>
        /// Model id (for templates or tabs).
        /// </summary>
        private readonly Guid modelId;

        /// <summary>
        /// Block identifier
        /// </summary>
        private readonly Guid blockId;

        /// <summary>
        /// Port identifier
        /// </summary>
        private readonly string portIdentifier;

        /// <summary>
        /// signal flag name
        /// </summary>
        private readonly string signalFlagName;

        /// <summary>
        /// signal flag instance
        /// </summary>
        private PersistentWorkflowSignalFlag signalFlag;

        /// <summary>
        /// Port which will will be used as model when restoring signal flag.
        /// </summary>
        private PersistentWorkflowPort modelPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSignalFlagCommand"/> class.
        /// </summary>
        /// <param name="generalModel">The model.</param>
        /// <param name="modelId">Id of the model we are working on.</param>
        /// <param name="port">The port.</param>
        /// <param name="signalFlagName">Name of the signal flag.</param>
        /// <param name="focus">The focus.</param>
        public CreateSignalFlagCommand(IDesignTimeWorkflowModel generalModel, Guid modelId, IDesignTimePort port, string signalFlagName, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // A null model fails here rather than on the first execute, where the lookup of the
            // registered model would throw far from the cause.
            if (generalModel == null)
            {
                throw new ArgumentNullException(nameof(generalModel));
            }

            if (port == null)
            {
                throw new ArgumentNullException(nameof(port));
            }

            if (string.IsNullOrEmpty(signalFlagName))
            {
                throw new ArgumentException("The signal flag name must not be empty.", nameof(signalFlagName));
            }

            this.generalModel = generalModel;
            this.signalFlagName = signalFlagName;
            this.modelId = modelId;
            // Only the block id and port identifier are kept, not the port itself, because undo
            // and redo may find a rebuilt block whose port is a different object.
            this.blockId = ((IInterchangeableInputContent)port).Owner.Id;
            this.portIdentifier = ((IInterchangeableInputContent)port).Identifier;
        }

        /// <summary>
        /// Performs the do core action
        /// </summary>
        protected override void ExecuteCore()
        {
            // Update to the matching model instance (may be a subnetwork that is being edited)
            IDesignTimeWorkflowModel workflowModelInstance = this.generalModel.FindRegisteredModel(this.modelId) ?? this.generalModel;
            // The port is looked up again on every run, so a redo works against whatever block
            // instance the model holds at that moment.
            IDesignTimePort triggeringPort = this.GetPort();
            // The first run creates the flag and snapshots it. Later runs are redos that reload
            // the snapshot, so the flag keeps the same id across undo and redo.
            if (this.signalFlag == null)
            {
                // Create signal flag
                ISignalFlag newSignalFlag = triggeringPort.CreateSignalFlag(this.signalFlagName);

                // Save as persistent
                this.signalFlag = PersistentModelWriter.SavePersistentSignalFlag(newSignalFlag);
                // The port is saved after the flag is created, so the snapshot already lists the
                // new flag among the port's flags.
                this.modelPort = PersistentModelWriter.SavePersistentPort(triggeringPort);
            }
            else
            {
                // Reload model
                PersistentModelReader.LoadPersistentSignalFlag(workflowModelInstance, this.signalFlag, new List<IDesignTimePort>());

                // Reload existing port into existing block.
                triggeringPort.LoadPersistentPort(this.modelPort, null);
            }
        }

        /// <summary>
        /// Performs the undo core action.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo removes by the stored flag id. It relies on a prior execute having set
            // signalFlag.
            IDesignTimePort triggeringPort = this.GetPort();
            triggeringPort.RemoveSignalFlag(this.signalFlag.Id);
        }

        /// <summary>
        /// Gets the port to which will be added the signal flag.
        /// </summary>
        /// <returns>port where our signal flag will be added.</returns>
        private IDesignTimePort GetPort()
        {
            // Update to the matching model instance (may be a subnetwork that is being edited)
            IDesignTimeWorkflowModel workflowModelInstance = this.generalModel.FindRegisteredModel(this.modelId) ?? this.generalModel;
            // The block is searched in the registered sub-model when one exists for modelId,
            // otherwise in the general model, matching where the flag was created.
            IDesignTimeBlock block = workflowModelInstance.FindBlockByBlockId(this.blockId);
            return block.FindPortByIdentifier(this.portIdentifier);
        }
    }
}

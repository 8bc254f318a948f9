namespace Sympholight.Editor.Undo
{
    using System;

    using SympholightCore.Workflow.Model;

    using Sympholight.Undo;

    /// <summary>
    /// Represents a flagging operation that adds a signal flag to a port of
    /// the <see cref="DesignTimeWorkflowModel"/>, and removes it again on undo.
    /// </summary>
    public class AddSignalFlagCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel _workflowModel;
        
        private readonly Guid _blockId;
        private readonly string _portSite;

        private readonly Guid _newSignalFlag;

        /// <summary>
        /// Constructor for add signal flag command.
        /// </summary>
        /// <param name="model">The <see cref="DesignTimeWorkflowModel"/> containing the port to be flagged.</param>
        /// <param name="port">The <see cref="DesignTimePort"/> to be flagged.</param>
        /// <param name="signalFlagId">The id of the signal flag to be added.</param>
        /// <param name="focus">The <see cref="CommandManager.FocusDelegate"/> to use when restoring focus.</param>
        public AddSignalFlagCommand(DesignTimeWorkflowModel model, DesignTimePort port, Guid signalFlagId, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            if (port == null)
                throw new ArgumentNullException(nameof(port));
            if (signalFlagId == Guid.Empty)
                throw new ArgumentException("Provided id was not a valid Guid.  Make sure any provided XmomlIds are valid.", nameof(signalFlagId));

            this._workflowModel = model;
            this._newSignalFlag = signalFlagId;

            // Block id and port identifier are kept instead of the port, so each execute and undo
            // finds the port again in the model.
            this._blockId = ((InterchangeableInputContent)port).Owner.Id;
            this._portSite = ((InterchangeableInputContent)port).Identifier;
        }

        protected override void ExecuteCore()
        {
            // Execute and undo look the port up by block id and identifier; a missing block or
            // port is not guarded against here.
            this.GetCorrectPort(this._blockId, this._portSite).AddSignalFlag(this._newSignalFlag);
        }

        protected override void UnExecuteCore()
        {
            this.GetCorrectPort(this._blockId, this._portSite).RemoveSignalFlag(this._newSignalFlag);
        }

        private DesignTimePort GetCorrectPort(Guid blockId, string portSite)
        {
            return this._workflowModel.FindBlockByBlockId(blockId).FindPortByIdentifier(portSite);
        }
    }
}

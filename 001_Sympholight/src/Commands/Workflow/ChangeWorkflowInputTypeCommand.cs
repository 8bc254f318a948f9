using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the content type of multiple block inputs in the design time model of the workflow.
    /// </summary>
    public class ChangeWorkflowInputTypeCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        /// <summary>
        /// Ids taken from the current content, which stay valid after the content type changes.
        /// </summary>
        private readonly Guid _blockId;
        private readonly string _inputIdentifier;
        /// <summary>
        /// A snapshot of the whole input, including its current content, reloaded on undo.
        /// </summary>
        private readonly PersistentWorkflowInterchangeableInput _oldPersistentInput;
        /// <summary>
        /// Filled only when the old content is a data port; any other content saves no connections.
        /// </summary>
        private readonly List<PersistentWorkflowConnection> _oldPersistentOutPutConnections; 
        private readonly InterchangeableInputType _newInputType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeWorkflowInputTypeCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="input">The input that contains multiple <see cref="InterchangeableInputType"/>s</param>
        /// <param name="newInputType">The new block input type.</param>
        /// <param name="focus">The focus.</param>
        public ChangeWorkflowInputTypeCommand(IDesignTimeWorkflowModel model, IDesignTimeInterchangeableInput input, InterchangeableInputType newInputType, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (input == null) throw new ArgumentNullException("input");

            // This command does not allow merging with the previous one, unlike the other change
            // commands.
            this._model = model;
            this._blockId = input.CurrentContent.Owner.Id;
            this._inputIdentifier = input.CurrentContent.Identifier;
            this._newInputType = newInputType;
            this._oldPersistentInput = PersistentModelWriter.SavePersistentInput(input);

            this._oldPersistentOutPutConnections = new List<PersistentWorkflowConnection>();
            if (input.CurrentContentType == InterchangeableInputType.Port)
            {
                // Assumes a content of type DataPort is an IDesignTimePort; otherwise the loop
                // below fails with a null reference.
                IDesignTimePort port = input.CurrentContent as IDesignTimePort;

                for (int i = 0; i < port.Connections.Count; i++)
                {
                    IDesignTimeConnection connection = port.Connections[i];
                    this._oldPersistentOutPutConnections.Add(PersistentModelWriter.SavePersistentConnection(connection));
                }
            }
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Throws a NullReferenceException if the block or the input is missing, not an
            // InvalidOperationException.
            this.lookupInput(this._blockId, this._inputIdentifier).CurrentContentType = this._newInputType;
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeInterchangeableInput input = this.lookupInput(this._blockId, this._inputIdentifier);
            // The input is reloaded before its type is checked, so the check below looks at the
            // restored type, not the one execute set.
            input.LoadPersistentInput(_oldPersistentInput, input.CurrentContent.Owner, null);

            // Adding connections to Output port
            if (input.CurrentContentType == InterchangeableInputType.Port)
            {
                IDesignTimePort port = input.CurrentContent as IDesignTimePort;
               
                for (int i = 0; i < this._oldPersistentOutPutConnections.Count; i++)
                {
                    PersistentWorkflowConnection con = this._oldPersistentOutPutConnections[i];
                    // The other end of each saved connection is picked from the direction of the
                    // restored port.
                    IDesignTimePort sourcePort = (port.Direction == PortDirection.In) ? this.findPortById(con.OutBlockId, con.OutPortIdentifier) : this.findPortById(con.InBlockId, con.InPortIdentifier);
                    port.Connect(sourcePort, con.SignalFlagId);
                }
            }
        }

        /// <summary>
        /// Method to find the replacing input.
        /// </summary>
        /// <param name="blockId">The block id.</param>
        /// <param name="inputIdentifier">The input identifier.</param>
        /// <returns></returns>
        private IDesignTimeInterchangeableInput lookupInput(Guid blockId, string inputIdentifier)
        {
            // The block lookup is not checked for null, so a missing block throws a
            // NullReferenceException.
            IDesignTimeInterchangeableInput result = this._model.FindBlockByBlockId(blockId).FindInputByIdentifier(inputIdentifier);
            return result;
        }

        private IDesignTimePort findPortById(Guid blockId, string portId)
        {
            return this._model.FindBlockByBlockId(blockId).FindPortByIdentifier(portId);
        }
    }
}

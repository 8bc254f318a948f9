/*
 * Undoable command that switches an interchangeable workflow input to a different content type.
 * The constructor snapshots the input and, when its content is a port, every connection of that
 * port. Execute only sets the new type, and undo reloads the snapshot and reconnects the saved
 * connections. The input is found again each time by its owning block's ID and its identifier, so
 * the command does not depend on the objects it was given.
 */
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// The command for changing the <see cref="InterchangeableInputType"/> of an
    /// <see cref="DesignTimeInterchangeableInput"/>.
    /// </summary>
    public class ChangeWorkflowInputTypeCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel _model;
        private readonly Guid _inputBlockId;
        private readonly String _inputIdentifier;

        /// <summary>
        /// Taken once in the constructor, so every undo restores the state from when the command
        /// was created, not from the last execute.
        /// </summary>
        private readonly PersistentWorkflowInterchangeableInput _oldInput;
        private readonly List<PersistentWorkflowConnection> _oldConnections;
        private readonly InterchangeableInputType _newInputType;

        /// <summary>
        /// Initializes a <see cref="ChangeWorkflowInputTypeCommand"/> instance.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="input">The input.</param>
        /// <param name="newInputType">The new input type.</param>
        /// <param name="focus">The focus.</param>
        public ChangeWorkflowInputTypeCommand(DesignTimeWorkflowModel model, DesignTimeInterchangeableInput input, InterchangeableInputType newInputType, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // Throw an exception if one of the initialization parameters is null.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Store a reference to the model.
            _model = model;

            // Store the ID for identifying the blocks after a removal.
            _inputBlockId = input.CurrentContent.Owner.Id;
            _inputIdentifier = input.CurrentContent.Identifier;

            // Stores the input type.
            _newInputType = newInputType;

            _oldInput = new PersistentWorkflowInterchangeableInput();
            _oldConnections = new List<PersistentWorkflowConnection>();

            input.SavePersistentInput(_oldInput);

            // Connections are saved only for port content; for any other content type
            // _oldConnections stays empty.
            if (input.CurrentContentType == InterchangeableInputType.Port)
            {
                DesignTimePort port = (DesignTimePort)input.CurrentContent;
                for (int i = 0; i < port.Connections.Count; i++)
                {
                    DesignTimeConnection connection = port.Connections[i];
                    PersistentWorkflowConnection oldConnection = new PersistentWorkflowConnection();
                    connection.SavePersistentConnection(oldConnection);
                    _oldConnections.Add(oldConnection);
                }

            }
        }

        protected override void ExecuteCore()
        {
            // Obtains the input.
            DesignTimeInterchangeableInput input = FindInput(_inputBlockId, _inputIdentifier);

            // Switches the content type of the input.
            input.CurrentContentType = _newInputType;
        }

        protected override void UnExecuteCore()
        {
            // Obtains the input and restores its previous state.
            DesignTimeInterchangeableInput input = FindInput(_inputBlockId, _inputIdentifier);
            // The owner passed is the block found now by ID, not the block seen at construction.
            input.LoadPersistentInput(_oldInput, input.CurrentContent.Owner);
            // The content type is checked after loading, so reconnection follows the restored type
            // rather than the type execute set.
            if (input.CurrentContentType == InterchangeableInputType.Port)
            {
                DesignTimePort port = (DesignTimePort)input.CurrentContent;
                for (int i = 0; i < _oldConnections.Count; i++)
                {
                    PersistentWorkflowConnection oldConnection = _oldConnections[i];
                    // When this port is an output, the endpoint named by OutBlockId and
                    // OutPortIdentifier is looked up, otherwise the one named by InBlockId and
                    // InPortIdentifier; this port is then connected to it with the saved signal
                    // flag.
                    DesignTimePort secondPort = port.Direction == PortDirection.Output ? FindPort(oldConnection.OutBlockId, oldConnection.OutPortIdentifier) : FindPort(oldConnection.InBlockId, oldConnection.InPortIdentifier);
                    port.Connect(secondPort, oldConnection.SignalFlagId);
                }
            }
        }

        /// <summary>
        /// Resolves the block by ID in the model and then the input by identifier on that block;
        /// FindPort does the same for ports.
        /// </summary>
        private DesignTimeInterchangeableInput FindInput(Guid blockId, String inputIdentifier)
        {
            DesignTimeBlock block = _model.FindBlockByBlockId(blockId);
            return block.FindInputByIdentifier(inputIdentifier);
        }

        private DesignTimePort FindPort(Guid blockId, String portIdentifier)
        {
            DesignTimeBlock block = _model.FindBlockByBlockId(blockId);
            return block.FindPortByIdentifier(portIdentifier);
        }
    }
}

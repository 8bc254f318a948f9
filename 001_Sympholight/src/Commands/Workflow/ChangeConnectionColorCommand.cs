using System;
using Torverex.Scripting.Compatibility;
using log4net;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the color of a connection in the design time model of the workflow.
    /// </summary>
    public class ChangeConnectionColorCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        /// <summary>
        /// Stores a persistent copy of the connection by block ids and port identifiers, because
        /// the live connection object may be replaced between execute and undo.
        /// </summary>
        private readonly PersistentWorkflowConnection _connection;
        private readonly ProPhotoColor _newColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeConnectionColorCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="newColor">The new color.</param>
        /// <param name="focus">The focus.</param>
        public ChangeConnectionColorCommand(IDesignTimeWorkflowModel model, IDesignTimeConnection connection, ProPhotoColor newColor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // Check the parameter
            if (connection == null) throw new ArgumentNullException("connection");
            if (model == null) throw new ArgumentNullException("model");

            // The new colour is kept as a colour object, while the old one is kept only as an HTML
            // string inside the snapshot.
            this._newColor = newColor;
            this.AllowToMergeWithPrevious = true;
            this._model = model;
            this._connection = PersistentModelWriter.SavePersistentConnection(connection);

             // this is needed to handle the breaking change, that this property was not required in ShowVersion 5.1.3078
            if (string.IsNullOrEmpty(this._connection.Color))
            {
                // An empty colour in the snapshot would leave undo with nothing to rebuild from,
                // so the live colour is written in as an HTML string.
                this._connection.Color = connection.Color.ToHtmlString();
            }
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销色彩转换";
        }

        /// <summary>
        /// Returns a short string showing the effect of the excution.
        /// </summary>
        /// <returns>A short string showing the effect of the excution.</returns>
        public override string GetRedoDescription()
        {
            return "重做色彩转换";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            var result = this.lookupConnection();
            if(result != null)
            {
                result.Color = this._newColor;
            }
            else
            {
                throw new InvalidOperationException("Connection not found in model");
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            var result = this.lookupConnection();
            if (result != null)
            {
                // Rebuilds the colour from the HTML string captured at construction, so undo
                // always returns to the colour that was there before the first execute.
                result.Color = new ProPhotoColor(this._connection.Color);
            }
            else
            {
                throw new InvalidOperationException("Connection not found in model");
            }
        }

        /// <summary>
        /// Method to find a specific connection.
        /// </summary>
        /// <returns></returns>
        private IDesignTimeConnection lookupConnection()
        {
            // Returns null when the in-port or a matching connection is missing; both callers turn
            // that into an exception.
            IDesignTimeConnection result = null;
            // The search starts from the in-side port and picks the connection whose out-side
            // block id and port identifier match the snapshot.
            var port = this.findPortById(this._connection.InBlockId, this._connection.InPortIdentifier);
            if(port != null)
            {
                for(int i = 0; i < port.Connections.Count;i++)
                {
                    IDesignTimeConnection con = port.Connections[i];
                    if((con.OutPort.Owner.Id == this._connection.OutBlockId) && (con.OutPort.Identifier == this._connection.OutPortIdentifier))
                    {
                        result = con;
                        // Only the first match is used; a second connection between the same two
                        // ports would never be found.
                        break;
                    }
                }
            }
            return result;
        }

        private IDesignTimePort findPortById(Guid blockId, string portId)
        {
            // Returns null, not an exception, when the block no longer exists.
            return this.lookupBlockById(blockId)?.FindPortByIdentifier(portId);
        }

        private IDesignTimeBlock lookupBlockById(Guid id)
        {
            return this._model.FindBlockByBlockId(id);
        }
    }
}

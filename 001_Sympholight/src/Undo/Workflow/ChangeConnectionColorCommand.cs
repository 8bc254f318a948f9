/*
 * Undoable command that sets the color of one connection in a workflow model and restores the
 * earlier color on undo. At construction the connection is saved into a persistent snapshot of its
 * endpoints and color. Each run finds the live connection again by scanning the in-port's
 * connections for a matching out-block ID and out-port identifier. It throws
 * InvalidOperationException when no connection matches.
 */
using System;
using Sympholight.Rendering;
using SympholightCore.Rendering.Data;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Undo.Workflow
{
    /// <summary>
    /// Command to change the color of a connection a workflow model.
    /// </summary>
    public class ChangeConnectionColorCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel workflowModel;
        private readonly PersistentWorkflowConnection connection;
        private readonly ProPhotoColor newColor;

        public ChangeConnectionColorCommand(DesignTimeWorkflowModel model, DesignTimeConnection connection, ProPhotoColor newColor, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            this.AllowToMergeWithPrevious = false;
            this.workflowModel = model;
            this.newColor = newColor;
            // The snapshot supplies the endpoint keys that FindConnection uses and the color that
            // undo restores.
            this.connection = new PersistentWorkflowConnection();
            connection.SavePersistentConnection(this.connection);

            // When the saved snapshot has no color string, the connection's current color is
            // stored as an HTML color string, so undo has a value to parse.
            if (string.IsNullOrEmpty(this.connection.Color))
            {
                // use current color if none was saved
                this.connection.Color = connection.Color.ToHtmlString();
            }
        }

        public override string GetUndoDescription()
        {
            return "Change connection color";
        }

        public override string GetRedoDescription()
        {
            return "Set connection color";
        }

        protected override void ExecuteCore()
        {
            var connectionToChange = this.FindConnection();
            if (connectionToChange != null)
            {
                connectionToChange.Color = this.newColor;
            }
            else
            {
                throw new InvalidOperationException("Could not find workflow connection.");
            }
        }

        protected override void UnExecuteCore()
        {
            var connectionToChange = this.FindConnection();
            if (connectionToChange != null)
            {
                // The color is rebuilt from the stored string rather than kept as a ProPhotoColor.
                connectionToChange.Color = new ProPhotoColor(this.connection.Color);
            }
            else
            {
                throw new InvalidOperationException("Could not find workflow connection.");
            }
        }

        private DesignTimeConnection FindConnection()
        {
            DesignTimeConnection dtConnection = null;
            var inPort = this.FindPortOnTargetModel(this.connection.InBlockId, this.connection.InPortIdentifier);
            if (inPort != null)
            {
                // The first connection whose out side matches is taken. A missing block or in-port
                // leaves the result null.
                for (var i = 0; i < inPort.Connections.Count; i++)
                {
                    var c = inPort.Connections[i];
                    if (c.OutPort.Owner.Id == this.connection.OutBlockId &&
                        c.OutPort.Identifier == this.connection.OutPortIdentifier)
                    {
                        dtConnection = c;
                        break;
                    }
                }
            }

            return dtConnection;
        }

        private DesignTimePort FindPortOnTargetModel(Guid blockId, string portIdentifier)
        {
            // The null-conditional returns null instead of throwing when the block ID is not in
            // the model.
            return this.FindBlockOnTargetModel(blockId)?.FindPortByIdentifier(portIdentifier);
        }

        private DesignTimeBlock FindBlockOnTargetModel(Guid blockId)
        {
            return this.workflowModel.FindBlockByBlockId(blockId);
        }
    }
}

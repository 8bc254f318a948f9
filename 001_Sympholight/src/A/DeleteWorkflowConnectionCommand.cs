/*
 * Removes one connection between two workflow ports as an undoable command. It keeps a persistent
 * snapshot of the connection so that undo can rebuild it. Execute and undo both go through
 * ApplyToPorts, which finds the in and out ports from the snapshot's block ids and port
 * identifiers, then disconnects or reconnects them.
 */
using System;
using Torverex.Scripting.Compatibility;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class DeleteWorkflowConnectionCommand : Sympholight.Commands.AbstractCommand
	{
		/// <summary>
		/// The live connection is saved as a PersistentWorkflowConnection here, at construction, so
		/// its block ids, port identifiers and color are still available after Execute removes the
		/// connection.
		/// </summary>
		public DeleteWorkflowConnectionCommand(IDesignTimeWorkflowModel model, Guid modelId, IDesignTimeConnection connection, Sympholight.Commands.CommandManager.FocusDelegate focus) : base(focus)
		{
			this.model = model;
			this.modelId = modelId;
			this.connection = PersistentModelWriter.SavePersistentConnection(connection);
		}

		public override string GetUndoDescription()
		{
			return MF.IQ(279047);
		}

		public override string GetRedoDescription()
		{
			return MF.IQ(278650);
		}

		protected override void ExecuteCore()
		{
			this.ApplyToPorts((inPort, outPort) => inPort.Disconnect(outPort));
		}

		protected override void UnExecuteCore()
		{
			this.ApplyToPorts(new Action<IDesignTimePort, IDesignTimePort>(this.Reconnect));
		}

		/// <summary>
		/// CanExecute and CanUnExecute both depend only on whether a snapshot was stored.
		/// </summary>
		protected override bool CoreCanExecute()
		{
			return this.connection != null;
		}

		protected override bool CoreCanUnExecute()
		{
			return this.connection != null;
		}

		/// <summary>
		/// Looks up the in port first and the out port only if the in port exists. If either port
		/// is missing, the action is skipped without error, so execute or undo does nothing.
		/// </summary>
		private void ApplyToPorts(Action<IDesignTimePort, IDesignTimePort> action)
		{
			IDesignTimePort designTimePort = this.FindPort(this.connection.InBlockId, this.connection.InPortIdentifier);
			if (designTimePort != null)
			{
				IDesignTimePort designTimePort2 = this.FindPort(this.connection.OutBlockId, this.connection.OutPortIdentifier);
				if (designTimePort2 != null)
				{
					action(designTimePort, designTimePort2);
				}
			}
		}

		/// <summary>
		/// Each call resolves the model again: the registered model for modelId if there is one,
		/// otherwise the general model. Returns null when the block or the port is not found.
		/// </summary>
		private IDesignTimePort FindPort(Guid blockId, string portIdentifier)
		{
			IDesignTimeWorkflowModel designTimeWorkflowModel = this.model.FindRegisteredModel(this.modelId);
			if (designTimeWorkflowModel == null)
			{
				designTimeWorkflowModel = this.model;
			}
			IDesignTimePort result = null;
			IDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId);
			if (designTimeBlock != null)
			{
				result = designTimeBlock.FindPortByIdentifier(portIdentifier);
			}
			return result;
		}

		/// <summary>
		/// Connect returns a new connection object. The saved color, if there is one, is copied
		/// onto it as a new ProPhotoColor; otherwise the new connection keeps the color Connect
		/// gave it.
		/// </summary>
		private void Reconnect(IDesignTimePort inPort, IDesignTimePort outPort)
		{
			IDesignTimeConnection designTimeConnection = inPort.Connect(outPort);
			if (this.connection.Color != null)
			{
				designTimeConnection.Color = new ProPhotoColor(this.connection.Color);
			}
		}

		private readonly IDesignTimeWorkflowModel model;

		private readonly PersistentWorkflowConnection connection;

		private readonly Guid modelId;
	}
}

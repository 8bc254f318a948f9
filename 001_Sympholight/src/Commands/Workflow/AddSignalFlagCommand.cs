using System;
using Sympholight.Commands;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
	/// <summary>
	/// This command adds a signal flag id to one port. It keeps the block id and port identifier
	/// instead of the port object, so each execute or undo resolves the port afresh.
	/// </summary>
	public class AddSignalFlagCommand : AbstractCommand
	{
		public AddSignalFlagCommand(IDesignTimeWorkflowModel generalModel, Guid modelId, IDesignTimePort port, Guid signalFlagId, CommandManager.FocusDelegate focus) : base(focus)
		{
			if (port == null)
			{
				throw new ArgumentNullException("port");
			}
			// An empty flag id is rejected because Guid.Empty means no flag on a connection.
			if (signalFlagId == Guid.Empty)
			{
				throw new ArgumentException("Signalflag is empty.", "signalFlagId");
			}
			this.generalModel = (generalModel ?? throw new ArgumentNullException("generalModel"));
			this.modelId = modelId;
			this.signalFlagId = signalFlagId;
			this.blockId = port.Owner.Id;
			this.identifier = port.Identifier;
		}

		protected override void ExecuteCore()
		{
			this.GetPort(this.blockId, this.identifier).AddSignalFlag(this.signalFlagId);
		}

		protected override void UnExecuteCore()
		{
			this.GetPort(this.blockId, this.identifier).RemoveSignalFlag(this.signalFlagId);
		}

		private IDesignTimePort GetPort(Guid blockId, string identifier)
		{
			// A registered sub-model with modelId is searched first; otherwise the general model
			// is used. This throws if the block is no longer found.
			return (this.generalModel.FindRegisteredModel(this.modelId) ?? this.generalModel).FindBlockByBlockId(blockId).FindPortByIdentifier(identifier);
		}

		private readonly IDesignTimeWorkflowModel generalModel;

		private readonly Guid blockId;

		private readonly string identifier;

		private readonly Guid signalFlagId;

		private readonly Guid modelId;
	}
}

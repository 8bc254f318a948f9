/*
 * Adds a named signal flag to one port of a workflow block, undoably. The port is remembered by
 * its owner block's ID and its port identifier, and it is looked up again on each run. The first
 * execute creates the flag and saves both the flag and the port into persistent objects. Redo
 * reloads from those objects instead of creating a new flag, and undo removes the flag by the
 * saved Id.
 */
using System;
using System.Collections.Generic;
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using FocusDelegate = Sympholight.Undo.CommandManager.FocusDelegate;

namespace Sympholight.Editor.Undo
{
	public class CreateSignalFlagCommand : AbstractCommand
	{
		private readonly DesignTimeWorkflowModel _model;
		private readonly Guid _ownerId;
		private readonly string _portIdentifier;
		private readonly string _signalFlagName;
		private PersistentWorkflowSignalFlag _persistResult;
		private PersistentWorkflowPort _persistentPort;

		public CreateSignalFlagCommand(DesignTimeWorkflowModel model, DesignTimePort port, string signalFlagName, FocusDelegate focus)
			: base(focus)
		{
			if (model == null)
				throw new ArgumentNullException("model");
			if (port == null)
				throw new ArgumentNullException("port");
			if (String.IsNullOrEmpty(signalFlagName))
				throw new ArgumentException("Signal flag name cannot be null or empty", "signalFlagName");

			_model = model;
			_signalFlagName = signalFlagName;
			_ownerId = port.Owner.Id;
			_portIdentifier = port.Identifier;
		}

		protected override void ExecuteCore()
		{
			var port = GetDesignTimePort(_ownerId, _portIdentifier);
			// _persistResult is null only before the first execute. Afterwards the else branch
			// restores the saved flag, so undo can keep removing it by _persistResult.Id.
			if (_persistResult == null)
			{
				_persistResult = new PersistentWorkflowSignalFlag();
				if (!port.CreateSignalFlag(_signalFlagName).SavePersistentSignalFlag(_persistResult))
					throw new InvalidOperationException("Could not save persistent signal flag after execution of create-signal-flag-command");

				_persistentPort = new PersistentWorkflowPort {SignalFlags = new List<Guid>(), Attributes = new List<PersistentWorkflowModelAttribute>()};
				// The port is saved after the flag was created on it. The snapshot that redo
				// reloads therefore holds the port's state from after that creation.
				port.SavePersistentPort(_persistentPort);
			}
			else
			{
				_model.LoadPersistentSignalFlag(_persistResult, new List<DesignTimePort>() {});

				port.LoadPersistentPort(_persistentPort);
			}
		}

		protected override void UnExecuteCore()
		{
			var port = GetDesignTimePort(_ownerId, _portIdentifier);
			port.RemoveSignalFlag(_persistResult.Id);
		}

		private DesignTimePort GetDesignTimePort(Guid blockId, string portId)
		{
			DesignTimeBlock block = _model.FindBlockByBlockId(blockId);
			DesignTimePort port = block.FindPortByIdentifier(portId);
			return port;
		}
	}
}

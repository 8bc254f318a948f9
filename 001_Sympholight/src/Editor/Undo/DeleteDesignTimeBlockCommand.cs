/*
 * Deletes one or more workflow blocks and rebuilds them on undo. Execute saves each block into its
 * matching persistent block and saves, then disconnects, the block's connections. It also saves
 * the first signal flag of every input port that has one, then removes all the blocks in a single
 * call. Undo loads the saved signal flags first, then the blocks, and reconnects each saved
 * connection once both of its end ports can be found.
 */
using System;
using System.Collections.Generic;
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using FocusDelegate = Sympholight.Undo.CommandManager.FocusDelegate;

namespace Sympholight.Editor.Undo
{
	public sealed class DeleteDesignTimeBlockCommand : AbstractCommand
	{
		private readonly List<Guid> _blockIdList;
		private readonly List<PersistentWorkflowConnection> _connections;
		private readonly DesignTimeWorkflowModel _model;
		private readonly List<PersistentWorkflowBlock> _persistentBlocks;
		private readonly List<PersistentWorkflowSignalFlag> _signalFlags;

		public DeleteDesignTimeBlockCommand(DesignTimeWorkflowModel model, Guid blockId, FocusDelegate focus)
			: base(focus)
		{
			_model = model;
			// The ID list and the persistent block list are index-aligned in both constructors:
			// entry i of one list belongs to entry i of the other.
			_blockIdList = new List<Guid> {blockId};
			_persistentBlocks = new List<PersistentWorkflowBlock> {new PersistentWorkflowBlock {Ports = new List<PersistentWorkflowPort>(), Properties = new List<PersistentWorkflowProperty>(), InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>()}};
			_connections = new List<PersistentWorkflowConnection>();
			_signalFlags = new List<PersistentWorkflowSignalFlag>();
		}

		public DeleteDesignTimeBlockCommand(DesignTimeWorkflowModel model, IList<Guid> blockIds, FocusDelegate focus)
			: base(focus)
		{
			_model = model;
			_blockIdList = new List<Guid>(blockIds.Count);
			_persistentBlocks = new List<PersistentWorkflowBlock>(blockIds.Count);
			for (int i = 0; i < blockIds.Count; i++)
			{
				_blockIdList.Add(blockIds[i]);
				_persistentBlocks.Add(new PersistentWorkflowBlock {Ports = new List<PersistentWorkflowPort>(), Properties = new List<PersistentWorkflowProperty>(), InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>()});
			}
			_connections = new List<PersistentWorkflowConnection>();
			_signalFlags = new List<PersistentWorkflowSignalFlag>();
		}

		protected override void ExecuteCore()
		{

			var connections = new HashSet<DesignTimeConnection>();
			var designTimeBlocksToDelete = new List<DesignTimeBlock>();
			_signalFlags.Clear();
			for (int index = 0; index < _blockIdList.Count; index++)
			{
				Guid id = _blockIdList[index];
				DesignTimeBlock designTimeBlock = _model.FindBlockByBlockId(id);
				// A missing block throws before RemoveDesignTimeBlocks runs, so no block in the
				// list is removed.
				if (designTimeBlock == null)
					throw new InvalidOperationException(String.Format("No DesignTimeBlock found with Id {0}", id));

				PersistentWorkflowBlock block = _persistentBlocks[index];
				// Clearing before saving keeps a redo from appending a second copy of the ports,
				// properties and inputs saved on the earlier run.
				block.Ports.Clear();
				block.Properties.Clear();
				block.InterchangeableInputs.Clear();
				_connections.Clear();
				designTimeBlock.SavePersistentBlock(_persistentBlocks[index], connections);
				foreach (DesignTimeConnection connection in connections)
				{
					var persistedConnection = new PersistentWorkflowConnection();
					connection.SavePersistentConnection(persistedConnection);
					_connections.Add(persistedConnection);
					connection.InPort.Disconnect(connection);
				}
				foreach (var port in designTimeBlock.Ports)
				{
					if (port.Direction != PortDirection.Input)
						continue;
					if (port.SignalFlags.Count <= 0)
						continue;

					// Only the first flag of an input port is saved. Ports of other directions,
					// and ports without flags, are skipped.
					SignalFlag signalFlag = _model.GetSignalFlag(port.SignalFlags[0]);
					var persistentSignalFlag = new PersistentWorkflowSignalFlag();
					signalFlag.SavePersistentSignalFlag(persistentSignalFlag);
					_signalFlags.Add(persistentSignalFlag);
				}

				designTimeBlocksToDelete.Add(designTimeBlock);
			}

			_model.RemoveDesignTimeBlocks(designTimeBlocksToDelete);
		}

		protected override void UnExecuteCore()
		{
			// Signal flags are loaded before any block is restored. The reconnect loop below
			// passes each connection's SignalFlagId to AddSignalFlag and Connect.
			for (int index = 0; index < _signalFlags.Count; index++)
			{
				PersistentWorkflowSignalFlag sf = _signalFlags[index];

				_model.LoadPersistentSignalFlag(sf, new List<DesignTimePort>());
			}
			
			for (int index = 0; index < _persistentBlocks.Count; index++)
			{
				DesignTimeBlock block = _model.LoadPersistentBlock(_persistentBlocks[index]);
				// The loaded block's Id is written back so that a later redo's FindBlockByBlockId,
				// and the comparisons below, use the Id the block has now.
				_blockIdList[index] = block.Id;
				foreach (PersistentWorkflowConnection connection in _connections)
				{
					DesignTimePort inPort = null;
					DesignTimePort outPort = null;
					if (connection.InBlockId == _blockIdList[index])
					{
						inPort = block.FindPortByIdentifier(connection.InPortIdentifier);
						DesignTimeBlock outBlock = _model.FindBlockByBlockId(connection.OutBlockId);
						if (outBlock != null)
							outPort = outBlock.FindPortByIdentifier(connection.OutPortIdentifier);
					}
					else if (connection.OutBlockId == _blockIdList[index])
					{
						outPort = block.FindPortByIdentifier(connection.OutPortIdentifier);
						DesignTimeBlock inBlock = _model.FindBlockByBlockId(connection.InBlockId);
						if (inBlock != null)
							inPort = inBlock.FindPortByIdentifier(connection.InPortIdentifier);
					}

					// A connection is joined only once both of its ends exist. Take blocks A and
					// then B, with a saved connection from A's output to B's input. Loading A
					// finds no block B, so the connection is skipped. Loading B then matches
					// InBlockId, finds A's output port and connects the two.
					if (inPort != null && outPort != null)
					{
						inPort.AddSignalFlag(connection.SignalFlagId);
						inPort.Connect(outPort, connection.SignalFlagId);		
					}
				}
			}
		}
	}
}

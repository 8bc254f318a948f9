/*
 * Deletes a set of design-time blocks as an undoable command. On execute it resolves the target
 * model and saves each block (or its template), the block's connections and the signal flags on
 * its output ports into persistent lists. It then disconnects those connections, clears the
 * selection and removes all the blocks in one call. Undo reloads the signal flags, then plain
 * blocks, then templates from those lists. It reconnects each restored block to blocks already in
 * the model and selects the restored blocks.
 */
using System;
using System.Collections.Generic;
using Sympholight.Workflow.NetworkUI;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
	public sealed class DeleteDesignTimeBlockCommand : AbstractCommand
	{

		/// <summary>
		/// blockIds is copied into a new list, so later changes to the caller's list do not change
		/// which blocks are deleted or restored.
		/// </summary>
		public DeleteDesignTimeBlockCommand(IDesignTimeWorkflowModel generalModel, Guid modelId, IList<Guid> blockIds, WorkflowSelectionManager selectionManager, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.generalModel = generalModel;
			this.modelId = modelId;
			this.blockIds = new List<Guid>(blockIds);
			this.templates = new List<PersistentWorkflowTemplate>();
			this.blocks = new List<PersistentWorkflowBlock>();
			this.connections = new List<PersistentWorkflowConnection>();
			this.signalFlags = new List<PersistentWorkflowSignalFlag>();
			this.selectionManager = selectionManager;
		}

		protected override void ExecuteCore()
		{
			// Uses the registered model for modelId when there is one, else the general model;
			// undo resolves the model the same way.
			IDesignTimeWorkflowModel designModel = this.generalModel.FindRegisteredModel(this.modelId) ?? this.generalModel;
			HashSet<IDesignTimeConnection> hashSet = new HashSet<IDesignTimeConnection>();
			List<IDesignTimeBlock> list = new List<IDesignTimeBlock>();
			// Computed once before the loop from whether the blocks and templates lists already
			// hold entries, using constants from OF.IQ. It decides whether this run saves
			// snapshots for every block or for none.
			bool flag = (this.blocks.Count != 0 ? A.OF.IQ(92583) : (this.templates.Count == A.OF.IQ(92579) ? 1 : 0)) != 0;
			for (int i = 0; i < this.blockIds.Count; i++)
			{
				IDesignTimeBlock designTimeBlock = designModel.FindBlockByBlockId(this.blockIds[i]);
				if (designTimeBlock == null)
				{
					// A missing id ends the run with an exception. By then the connections of
					// blocks handled earlier in the loop are already disconnected, but no block
					// has been removed, because removal happens after the loop.
					throw new InvalidOperationException(string.Format("Block with BlockId: {0} was not found in model", this.blockIds[i]));
				}
				if (flag)
				{
					if (designTimeBlock.Type == TemplateBlock.Type)
					{
						// Template blocks are saved as a template. SavePersistentBlock is still
						// called, and its result discarded, so that the block's connections are
						// collected into hashSet.
						PersistentWorkflowTemplate item = PersistentModelWriter.SavePersistentTemplate(designModel, designTimeBlock.Id);
						this.templates.Add(item);
						PersistentModelWriter.SavePersistentBlock(designTimeBlock, hashSet);
					}
					else
					{
						this.blocks.Add(PersistentModelWriter.SavePersistentBlock(designTimeBlock, hashSet));
					}
					// Each collected connection is saved before it is disconnected from its in
					// port, so the snapshot holds the ids and port identifiers needed to rebuild
					// it. The set is then cleared so the next block starts empty.
					foreach (IDesignTimeConnection designTimeConnection in hashSet)
					{
						this.connections.Add(PersistentModelWriter.SavePersistentConnection(designTimeConnection));
						designTimeConnection.InPort.Disconnect(designTimeConnection);
					}
					hashSet.Clear();
					for (int j = 0; j < designTimeBlock.Ports.Count; j++)
					{
						IDesignTimePort designTimePort = designTimeBlock.Ports[j];
						// Every signal flag of each output port is saved, since removing the block
						// removes them all.
						for (int k = 0; designTimePort.Direction == PortDirection.Out && k < designTimePort.SignalFlags.Count; k++)
						{
							ISignalFlag signalFlag = designModel.GetSignalFlag(designTimePort.SignalFlags[k]);
							this.signalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(signalFlag));
						}
					}
				}
				list.Add(designTimeBlock);
			}
			// The selection is emptied before the blocks leave the model, so it holds none of the
			// removed blocks.
			this.selectionManager.Clear();
			designModel.RemoveDesignTimeBlocks(list);
		}

		protected override void UnExecuteCore()
		{
			IDesignTimeWorkflowModel designModel = this.generalModel.FindRegisteredModel(this.modelId) ?? this.generalModel;
			List<IDesignTimeBlock> list = new List<IDesignTimeBlock>();
			// Signal flags are reloaded first, before the blocks, templates and connections that
			// refer to them by SignalFlagId.
			for (int i = 0; i < this.signalFlags.Count; i++)
			{
				PersistentModelReader.LoadPersistentSignalFlag(designModel, this.signalFlags[i], new List<IDesignTimePort>());
			}
			for (int j = 0; j < this.blocks.Count; j++)
			{
				IDesignTimeBlock designTimeBlock = PersistentModelReader.LoadPersistentBlock(designModel, this.blocks[j], true);
				this.RestoreConnections(designTimeBlock, designModel);
				list.Add(designTimeBlock);
			}
			// Templates are restored after plain blocks, so a connection between a template and a
			// plain block is rebuilt when the template comes back.
			for (int k = 0; k < this.templates.Count; k++)
			{
				IDesignTimeBlock designTimeBlock2 = PersistentModelReader.LoadPersistentTemplate(designModel, this.templates[k]);
				this.RestoreConnections(designTimeBlock2, designModel);
				list.Add(designTimeBlock2);
			}
			this.selectionManager.Clear();
			// The restored blocks replace the previous selection.
			this.selectionManager.UpdateSelection(list);
		}

		/// <summary>
		/// Rebuilds the saved connections that touch block a, but only where the block at the other
		/// end is already in model b. Example: for a saved connection from block A's out port to
		/// block B's in port, restoring B first finds A missing and skips it. Restoring A next
		/// matches OutBlockId, finds B and connects. Each connection is therefore made once, when
		/// the later of its two blocks returns.
		/// </summary>
		private void RestoreConnections(IDesignTimeBlock a, IDesignTimeWorkflowModel b)
		{
			foreach (PersistentWorkflowConnection persistentWorkflowConnection in this.connections)
			{
				IDesignTimePort designTimePort = null;
				IDesignTimePort designTimePort2 = null;
				if (persistentWorkflowConnection.InBlockId == a.Id)
				{
					designTimePort = a.FindPortByIdentifier(persistentWorkflowConnection.InPortIdentifier);
					IDesignTimeBlock designTimeBlock = b.FindBlockByBlockId(persistentWorkflowConnection.OutBlockId);
					if (designTimeBlock != null)
					{
						designTimePort2 = designTimeBlock.FindPortByIdentifier(persistentWorkflowConnection.OutPortIdentifier);
					}
				}
				else if (persistentWorkflowConnection.OutBlockId == a.Id)
				{
					designTimePort2 = a.FindPortByIdentifier(persistentWorkflowConnection.OutPortIdentifier);
					IDesignTimeBlock designTimeBlock2 = b.FindBlockByBlockId(persistentWorkflowConnection.InBlockId);
					if (designTimeBlock2 != null)
					{
						designTimePort = designTimeBlock2.FindPortByIdentifier(persistentWorkflowConnection.InPortIdentifier);
					}
				}
				if (designTimePort != null && designTimePort2 != null)
				{
					// The flag id is added to the in port before the connection is made with that
					// same id.
					designTimePort.AddSignalFlag(persistentWorkflowConnection.SignalFlagId);
					designTimePort.Connect(designTimePort2, persistentWorkflowConnection.SignalFlagId);
				}
			}
		}

		private readonly List<Guid> blockIds;

		private readonly IDesignTimeWorkflowModel generalModel;

		private readonly List<PersistentWorkflowTemplate> templates;

		private readonly List<PersistentWorkflowBlock> blocks;

		private readonly List<PersistentWorkflowConnection> connections;

		private readonly List<PersistentWorkflowSignalFlag> signalFlags;

		private readonly WorkflowSelectionManager selectionManager;

		private readonly Guid modelId;
	}
}

/*
 * Implements undoable editor commands that change one workflow block: replacing the port lists of
 * glass-touch infrared and switch-case blocks, changing a block's collaboration instance, its
 * name, position and schedule mode, and its property values. Each command stores the block's Guid
 * and looks the block up again on every ExecuteCore and UnExecuteCore, so it never holds a block
 * reference. The port and property commands take a persistent snapshot of the block and its
 * connections when they execute, and undo reloads that snapshot and re-links each saved connection
 * whose ports can still be found. For these commands the execute step must run before its undo,
 * because the snapshot only exists after it. The block-change and property commands can also
 * absorb later commands of their own kind through TryToMerge, so a run of edits becomes one undo
 * step.
 */
using log4net;
using Sympholight;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Sympholight.Commands.Workflow
{
	/// <summary>
	/// Replaces the infrared port list of one glass-touch infrared block, and on undo restores the
	/// previous ports and re-links their connections from a snapshot taken at execute time.
	/// </summary>
	internal sealed class SetGlassTouchInfraredPortsCommand : AbstractCommand
	{
		/// <summary>
		/// Only the block's Id is kept, so each execute or undo finds the block in the model again.
		/// The new port list is stored as passed in and applied on every execute.
		/// </summary>
		public SetGlassTouchInfraredPortsCommand(IDesignTimeWorkflowModel model, Guid blockId, List<Tuple<InfraredCommand, string>> newPorts, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.blockId = blockId;
			this.newPorts = newPorts;
			this.workflowModel = model;
			this.savedConnections = new List<PersistentWorkflowConnection>();
		}

		/// <summary>
		/// Does nothing when no block of this type has the stored Id. Otherwise it snapshots the
		/// block and every connection in the set filled by SavePersistentBlock, then installs the
		/// new ports.
		/// </summary>
		protected override void ExecuteCore()
		{
			GlassTouchInfraredDesignTimeBlock glassTouchInfraredDesignTimeBlock = this.FindBlock();
			if (glassTouchInfraredDesignTimeBlock != null)
			{
				// On redo this method runs again, so the previous snapshot is dropped first to
				// keep connections from being saved twice.
				this.savedConnections.Clear();
				HashSet<IDesignTimeConnection> hashSet = new HashSet<IDesignTimeConnection>();
				this.savedBlock = PersistentModelWriter.SavePersistentBlock(glassTouchInfraredDesignTimeBlock, hashSet);
				foreach (IDesignTimeConnection designTimeConnection in hashSet)
				{
					this.savedConnections.Add(PersistentModelWriter.SavePersistentConnection(designTimeConnection));
				}
				glassTouchInfraredDesignTimeBlock.SetNewPortList(this.newPorts);
			}
		}

		/// <summary>
		/// Reloads the saved block state, then rebuilds each saved connection from its block and
		/// port identifiers. A connection is re-made only when both ends can still be found.
		/// </summary>
		protected override void UnExecuteCore()
		{
			GlassTouchInfraredDesignTimeBlock glassTouchInfraredDesignTimeBlock = this.FindBlock();
			if (glassTouchInfraredDesignTimeBlock != null)
			{
				List<Tuple<InfraredCommand, string>> list = new List<Tuple<InfraredCommand, string>>();
				// The ports are reset to an empty list before the snapshot is loaded, so nothing
				// from the new port list is carried into the restore step.
				glassTouchInfraredDesignTimeBlock.SetNewPortList(list);
				glassTouchInfraredDesignTimeBlock.LoadPersistentBlock(this.savedBlock, null, true);
				foreach (PersistentWorkflowConnection persistentWorkflowConnection in this.savedConnections)
				{
					IDesignTimePort inPort = null;
					IDesignTimePort outPort = null;
					// Finds out which end of the saved connection is this block. That end's port
					// comes from the restored block, and the other end's port comes from whichever
					// block in the model has the other Id.
					if (persistentWorkflowConnection.InBlockId == this.blockId)
					{
						inPort = glassTouchInfraredDesignTimeBlock.FindPortByIdentifier(persistentWorkflowConnection.InPortIdentifier);
						IDesignTimeBlock otherBlock = this.workflowModel.FindBlockByBlockId(persistentWorkflowConnection.OutBlockId);
						if (otherBlock != null)
						{
							outPort = otherBlock.FindPortByIdentifier(persistentWorkflowConnection.OutPortIdentifier);
						}
					}
					else if (persistentWorkflowConnection.OutBlockId == this.blockId)
					{
						outPort = glassTouchInfraredDesignTimeBlock.FindPortByIdentifier(persistentWorkflowConnection.OutPortIdentifier);
						IDesignTimeBlock otherBlock = this.workflowModel.FindBlockByBlockId(persistentWorkflowConnection.InBlockId);
						if (otherBlock != null)
						{
							inPort = otherBlock.FindPortByIdentifier(persistentWorkflowConnection.InPortIdentifier);
						}
					}
					// When the other block was removed, or a port identifier no longer exists, the
					// connection is skipped without an error.
					if (inPort != null && outPort != null)
					{
						inPort.Connect(outPort);
					}
				}
			}
		}

		/// <summary>
		/// Does a linear search over the model's blocks of the glass-touch infrared type and
		/// returns the first whose Id matches, or null.
		/// </summary>
		private GlassTouchInfraredDesignTimeBlock FindBlock()
		{
			ReadOnlyCollection<IDesignTimeBlock> blocksByType = this.workflowModel.GetBlocksByType(GlassTouchInfraredBlock.Type);
			GlassTouchInfraredDesignTimeBlock result = null;
			for (int i = 0; i < blocksByType.Count; i++)
			{
				// The cast assumes every block the model reports for this type is a
				// GlassTouchInfraredDesignTimeBlock; any other kind would throw
				// InvalidCastException here.
				GlassTouchInfraredDesignTimeBlock glassTouchInfraredDesignTimeBlock = (GlassTouchInfraredDesignTimeBlock)blocksByType[i];
				if (glassTouchInfraredDesignTimeBlock.Id == this.blockId)
				{
					result = glassTouchInfraredDesignTimeBlock;
					break;
				}
			}
			return result;
		}

		private readonly Guid blockId;

		private readonly IDesignTimeWorkflowModel workflowModel;

		private readonly List<Tuple<InfraredCommand, string>> newPorts;

		/// <summary>
		/// Persistent copies of the connections that were attached when the command last executed.
		/// They are refilled on each execute.
		/// </summary>
		private readonly List<PersistentWorkflowConnection> savedConnections;

		/// <summary>
		/// Set by ExecuteCore, and read by UnExecuteCore when it restores the block.
		/// </summary>
		private PersistentWorkflowBlock savedBlock;
	}

	/// <summary>
	/// Replaces the case outputs and ignored cases of one switch-case block. Undo works like the
	/// infrared command, but it also keeps the signal flags used by the saved connections so that
	/// flagged links can be rebuilt.
	/// </summary>
	internal sealed class SetSwitchCasePortsCommand : AbstractCommand
	{
		/// <summary>
		/// ignoredCases defaults to null, and that value is assigned to the block unchanged when
		/// the command executes.
		/// </summary>
		public SetSwitchCasePortsCommand(IDesignTimeWorkflowModel model, Guid blockId, CommandManager.FocusDelegate focus, List<Tuple<string, SwitchCaseOutputTypes>> newPorts, List<string> ignoredCases = null) : base(focus)
		{
			this.workflowModel = model;
			this.blockId = blockId;
			this.newPorts = newPorts;
			this.ignoredCases = ignoredCases;
			this.savedConnections = new List<PersistentWorkflowConnection>();
			this.savedSignalFlags = new List<PersistentWorkflowSignalFlag>();
		}

		protected override void ExecuteCore()
		{
			SwitchCaseDesignTimeBlock switchCaseDesignTimeBlock = this.FindBlock();
			if (switchCaseDesignTimeBlock != null)
			{
				this.savedConnections.Clear();
				this.savedSignalFlags.Clear();
				HashSet<IDesignTimeConnection> hashSet = new HashSet<IDesignTimeConnection>();
				this.savedBlock = PersistentModelWriter.SavePersistentBlock(switchCaseDesignTimeBlock, hashSet);
				foreach (IDesignTimeConnection designTimeConnection in hashSet)
				{
					this.savedConnections.Add(PersistentModelWriter.SavePersistentConnection(designTimeConnection));
					// Only connections with a non-empty signal flag Id have their flag saved. Each
					// flagged connection adds one entry, so a flag shared by several connections
					// is saved more than once.
					if (designTimeConnection.SignalFlagId != Guid.Empty)
					{
						this.savedSignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(this.workflowModel.GetSignalFlag(designTimeConnection.SignalFlagId)));
					}
				}
				// BeginUpdate and EndUpdate bracket both the port list and the ignored-cases
				// change, so the block receives them together.
				switchCaseDesignTimeBlock.BeginUpdate();
				switchCaseDesignTimeBlock.SetNewPortList(this.newPorts);
				switchCaseDesignTimeBlock.IgnoredCasesList = this.ignoredCases;
				switchCaseDesignTimeBlock.EndUpdate();
			}
		}

		/// <summary>
		/// Restores the block from its snapshot, then re-attaches each saved connection either
		/// through its signal flag or as a direct port connection.
		/// </summary>
		protected override void UnExecuteCore()
		{
			SwitchCaseDesignTimeBlock switchCaseDesignTimeBlock = this.FindBlock();
			if (switchCaseDesignTimeBlock != null)
			{
				switchCaseDesignTimeBlock.SetNewPortList(new List<Tuple<string, SwitchCaseOutputTypes>>());
				switchCaseDesignTimeBlock.LoadPersistentBlock(this.savedBlock, null, true);
				using (List<PersistentWorkflowConnection>.Enumerator enumerator = this.savedConnections.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PersistentWorkflowConnection conn = enumerator.Current;
						IDesignTimePort designTimePort = null;
						IDesignTimePort designTimePort2 = null;
						ISignalFlag signalFlag = null;
						// A flagged connection first reuses the flag if it still exists in the
						// model. If it does not, the flag is recreated from the first saved copy
						// with the same Id. If no such copy exists, the connection falls back to a
						// direct Connect.
						if (conn.SignalFlagId != Guid.Empty)
						{
							signalFlag = this.workflowModel.GetSignalFlag(conn.SignalFlagId);
							if (signalFlag == null)
							{
								PersistentWorkflowSignalFlag persistentWorkflowSignalFlag = this.savedSignalFlags.Find((PersistentWorkflowSignalFlag psf) => psf.Id == conn.SignalFlagId);
								if (persistentWorkflowSignalFlag != null)
								{
									signalFlag = PersistentModelReader.LoadPersistentSignalFlag(this.workflowModel, persistentWorkflowSignalFlag, new List<IDesignTimePort>());
								}
							}
						}
						if (conn.InBlockId == this.blockId)
						{
							designTimePort = switchCaseDesignTimeBlock.FindPortByIdentifier(conn.InPortIdentifier);
							IDesignTimeBlock designTimeBlock = this.workflowModel.FindBlockByBlockId(conn.OutBlockId);
							if (designTimeBlock != null)
							{
								designTimePort2 = designTimeBlock.FindPortByIdentifier(conn.OutPortIdentifier);
							}
						}
						else if (conn.OutBlockId == this.blockId)
						{
							designTimePort2 = switchCaseDesignTimeBlock.FindPortByIdentifier(conn.OutPortIdentifier);
							IDesignTimeBlock designTimeBlock2 = this.workflowModel.FindBlockByBlockId(conn.InBlockId);
							if (designTimeBlock2 != null)
							{
								designTimePort = designTimeBlock2.FindPortByIdentifier(conn.InPortIdentifier);
							}
						}
						if (designTimePort != null && designTimePort2 != null)
						{
							// Flagged links are rebuilt by registering both ports with the flag
							// and the flag Id with both ports, rather than by calling Connect.
							if (signalFlag != null)
							{
								signalFlag.AddPort(designTimePort2);
								signalFlag.AddPort(designTimePort);
								designTimePort2.AddSignalFlag(signalFlag.Id);
								designTimePort.AddSignalFlag(signalFlag.Id);
							}
							else
							{
								designTimePort.Connect(designTimePort2);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same Id search as the infrared command, over blocks of the switch-case type,
		/// and casts each one to SwitchCaseDesignTimeBlock.
		/// </summary>
		private SwitchCaseDesignTimeBlock FindBlock()
		{
			ReadOnlyCollection<IDesignTimeBlock> blocksByType = this.workflowModel.GetBlocksByType(SwitchCaseBlock.Type);
			SwitchCaseDesignTimeBlock result = null;
			for (int i = 0; i < blocksByType.Count; i++)
			{
				SwitchCaseDesignTimeBlock switchCaseDesignTimeBlock = (SwitchCaseDesignTimeBlock)blocksByType[i];
				if (switchCaseDesignTimeBlock.Id == this.blockId)
				{
					result = switchCaseDesignTimeBlock;
					break;
				}
			}
			return result;
		}

		private readonly IDesignTimeWorkflowModel workflowModel;

		private readonly Guid blockId;

		private readonly List<Tuple<string, SwitchCaseOutputTypes>> newPorts;

		private readonly List<PersistentWorkflowConnection> savedConnections;

		/// <summary>
		/// Persistent copies of the flags referenced by the saved connections. UnExecuteCore reads
		/// them only when a flag is missing from the model.
		/// </summary>
		private readonly List<PersistentWorkflowSignalFlag> savedSignalFlags;

		private List<string> ignoredCases;

		private PersistentWorkflowBlock savedBlock;
	}
}

namespace Sympholight.Commands.Workflow
{
	/// <summary>
	/// One pending property assignment, identified by its property identifier. It remembers the
	/// value it replaced so that it can be put back.
	/// </summary>
	public class BlockPropertyChange
	{
		public BlockPropertyChange(string identifier, object value)
		{
			this.Identifier = identifier;
			this.propertyValue = value;
			// When the new value is itself a block, that block's Id is recorded as well, and
			// MergeFrom carries it over together with the value.
			if (value is IDesignTimeBlock)
			{
				this.blockRef = ((IDesignTimeBlock)value).Id;
			}
		}

		/// <summary>
		/// Returns false and changes nothing when the block has no property with this identifier.
		/// Otherwise it stores the current value and then writes the new one.
		/// </summary>
		public bool Execute(IDesignTimeBlock block)
		{
			bool result = false;
			IDesignTimeBlockProperty designTimeBlockProperty = block.FindPropertyByIdentifier(this.Identifier);
			if (designTimeBlockProperty != null)
			{
				// The old value is captured again on every execute, so a redo records whatever the
				// property held at that moment.
				this.oldValue = designTimeBlockProperty.Value;
				designTimeBlockProperty.Value = this.propertyValue;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes back the value captured by the last successful Execute. If Execute never
		/// succeeded, oldValue is still null and null is written.
		/// </summary>
		public bool UnExecute(IDesignTimeBlock block)
		{
			bool result = false;
			IDesignTimeBlockProperty designTimeBlockProperty = block.FindPropertyByIdentifier(this.Identifier);
			if (designTimeBlockProperty != null)
			{
				designTimeBlockProperty.Value = this.oldValue;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Takes over only the newer value and its block Id. The identifier and the captured old
		/// value stay, so undoing the merged change still returns to the value from before the
		/// first edit.
		/// </summary>
		internal void MergeFrom(BlockPropertyChange other)
		{
			this.propertyValue = other.propertyValue;
			this.blockRef = other.blockRef;
		}

		public readonly string Identifier;

		private object propertyValue;

		private Guid blockRef;

		private object oldValue;
	}

	/// <summary>
	/// Moves a block to another collaboration instance. The old instance Id is read when the
	/// command is constructed, not when it executes.
	/// </summary>
	public class ChangeBlockCollaborationInstanceCommand : AbstractCommand
	{
		public ChangeBlockCollaborationInstanceCommand(IDesignTimeWorkflowModel model, IDesignTimeBlock block, Guid newCollaborationInstanceId, CommandManager.FocusDelegate focus) : base(focus)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (block == null)
			{
				throw new ArgumentNullException("block");
			}
			this.AllowToMergeWithPrevious = true;
			this.workflowModel = model;
			this.blockId = block.Id;
			this.newCollaborationInstanceId = newCollaborationInstanceId;
			// Captured here, so the block must already hold the value that undo should restore
			// when the command is created.
			this.oldCollaborationInstanceId = block.CollaborationInstance;
		}

		public override string GetUndoDescription()
		{
			return "Change collaboration instance";
		}

		public override string GetRedoDescription()
		{
			return "Change collaboration instance";
		}

		/// <summary>
		/// Throws when the block is no longer in the model, instead of silently doing nothing as
		/// the port commands do.
		/// </summary>
		protected override void ExecuteCore()
		{
			IDesignTimeBlock designTimeBlock = this.workflowModel.FindBlockByBlockId(this.blockId);
			if (designTimeBlock != null)
			{
				designTimeBlock.CollaborationInstance = this.newCollaborationInstanceId;
				return;
			}
			throw new InvalidOperationException("Could not find block");
		}

		protected override void UnExecuteCore()
		{
			IDesignTimeBlock designTimeBlock = this.workflowModel.FindBlockByBlockId(this.blockId);
			if (designTimeBlock != null)
			{
				designTimeBlock.CollaborationInstance = this.oldCollaborationInstanceId;
				return;
			}
			throw new InvalidOperationException("Could not find block");
		}

		private readonly IDesignTimeWorkflowModel workflowModel;

		private readonly Guid blockId;

		private readonly Guid newCollaborationInstanceId;

		private readonly Guid oldCollaborationInstanceId;
	}

	/// <summary>
	/// Changes a block's display name, position and schedule mode. When merging is enabled, it also
	/// absorbs the position changes of later commands in the same merge group, including moves of
	/// other blocks.
	/// </summary>
	public class ChangeBlockCommand : AbstractCommand
	{
		/// <summary>
		/// Starts a new merge group. Each command copies the current static counter into its handle
		/// when it is constructed, so commands created after this call can no longer merge with
		/// earlier ones.
		/// </summary>
		public static void IncrementMergeHandle()
		{
			ChangeBlockCommand.mergeHandle += 1;
		}

		public ChangeBlockCommand(IDesignTimeWorkflowModel model, Guid modelId, IDesignTimeBlock block, string newDisplayName, double newPosX, double newPosY, WorkflowScheduleModes newScheduleMode, CommandManager.FocusDelegate focus, bool allowMergeWithPrevious = false) : base(focus)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (block == null)
			{
				throw new ArgumentNullException("block");
			}
			if (newDisplayName == null)
			{
				throw new ArgumentNullException("newDisplayName");
			}
			this.modelId = modelId;
			this.workflowModel = model;
			this.newDisplayName = newDisplayName;
			this.newPosX = newPosX;
			this.newPosY = newPosY;
			this.newScheduleMode = newScheduleMode;
			// The persistent block type is used here only as a record of the values undo should
			// restore. It holds the Id, name, position and schedule mode read from the block at
			// construction.
			this.oldBlock = new PersistentWorkflowBlock
			{
				Id = block.Id,
				DisplayName = block.DisplayName,
				PosX = block.X,
				PosY = block.Y,
				ScheduleMode = block.ScheduleMode
			};
			// The dictionary exists only when merging is allowed. TryToMerge, ExecuteCore and
			// UnExecuteCore all check this flag before they touch it.
			this.AllowToMergeWithPrevious = allowMergeWithPrevious;
			if (this.AllowToMergeWithPrevious)
			{
				this.parentBlockChanges = new Dictionary<Guid, ChangeBlockCommand.MergePosChange>();
			}
		}

		/// <summary>
		/// Absorbs a following ChangeBlockCommand when this command allows merging and both
		/// commands share the same handle. For example, if block A is moved first, a follow-up that
		/// moves A to (30,40) just changes A's target to (30,40). A follow-up that moves block B
		/// from (10,10) to (15,15) adds an entry for B with previous position (10,10) and next
		/// position (15,15). A later move of B to (20,20) changes only next, so undo still returns
		/// B to (10,10).
		/// </summary>
		public override bool TryToMerge(ICommand followingCommand)
		{
			ChangeBlockCommand changeBlockCommand = followingCommand as ChangeBlockCommand;
			if (this.AllowToMergeWithPrevious && changeBlockCommand != null && changeBlockCommand.handle == this.handle)
			{
				if (changeBlockCommand.modelId == this.modelId)
				{
					// A follow-up for the same block takes over only its position. The name and
					// schedule mode of the first command are kept.
					if (changeBlockCommand.oldBlock.Id == this.oldBlock.Id)
					{
						this.newPosX = changeBlockCommand.newPosX;
						this.newPosY = changeBlockCommand.newPosY;
					}
					else
					{
						ChangeBlockCommand.MergePosChange mergePosChange;
						// The first record for another block keeps that block's original position.
						// Later merges for the same block update only its target position.
						if (this.parentBlockChanges.TryGetValue(changeBlockCommand.oldBlock.Id, out mergePosChange))
						{
							mergePosChange.nextX = changeBlockCommand.newPosX;
							mergePosChange.nextY = changeBlockCommand.newPosY;
						}
						else
						{
							this.parentBlockChanges.Add(changeBlockCommand.oldBlock.Id, new ChangeBlockCommand.MergePosChange(changeBlockCommand.newPosX, changeBlockCommand.newPosY, changeBlockCommand.oldBlock.PosX, changeBlockCommand.oldBlock.PosY));
						}
					}
				}
				return true;
			}
			return false;
		}

		public override string GetUndoDescription()
		{
			return "Change block";
		}

		public override string GetRedoDescription()
		{
			return "Change block";
		}

		protected override void ExecuteCore()
		{
			// Uses the registered model with the stored Id when one exists, and otherwise this
			// command's own model.
			IDesignTimeWorkflowModel designTimeWorkflowModel = this.workflowModel.FindRegisteredModel(this.modelId) ?? this.workflowModel;
			IDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(this.oldBlock.Id);
			if (designTimeBlock != null)
			{
				designTimeBlock.DisplayName = this.newDisplayName;
				designTimeBlock.X = this.newPosX;
				designTimeBlock.Y = this.newPosY;
				designTimeBlock.ScheduleMode = this.newScheduleMode;
			}
			else
			{
				string str = "Block with Id '";
				Guid id = this.oldBlock.Id;
				throw new InvalidOperationException(str + id.ToString() + "' does not exit in Workflow.");
			}
			// Merged moves of other blocks are applied after the main block. If one of those
			// blocks is missing, the method throws after the entries before it have already been
			// moved.
			if (this.AllowToMergeWithPrevious)
			{
				foreach (KeyValuePair<Guid, ChangeBlockCommand.MergePosChange> keyValuePair in this.parentBlockChanges)
				{
					designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(keyValuePair.Key);
					if (designTimeBlock != null)
					{
						designTimeBlock.X = keyValuePair.Value.nextX;
						designTimeBlock.Y = keyValuePair.Value.nextY;
					}
					else
					{
						string str2 = "Block with Id '";
						Guid key = keyValuePair.Key;
						throw new InvalidOperationException(str2 + key.ToString() + "' does not exit in Workflow.");
					}
				}
			}
		}

		/// <summary>
		/// Mirrors ExecuteCore. It restores the values captured at construction for the main block
		/// and the earliest recorded positions for merged blocks.
		/// </summary>
		protected override void UnExecuteCore()
		{
			IDesignTimeWorkflowModel designTimeWorkflowModel = this.workflowModel.FindRegisteredModel(this.modelId) ?? this.workflowModel;
			IDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(this.oldBlock.Id);
			if (designTimeBlock != null)
			{
				designTimeBlock.DisplayName = this.oldBlock.DisplayName;
				designTimeBlock.X = this.oldBlock.PosX;
				designTimeBlock.Y = this.oldBlock.PosY;
				designTimeBlock.ScheduleMode = this.oldBlock.ScheduleMode;
			}
			else
			{
				string str = "Block with Id '";
				Guid id = this.oldBlock.Id;
				throw new InvalidOperationException(str + id.ToString() + "' does not exit in Workflow.");
			}
			if (this.AllowToMergeWithPrevious)
			{
				foreach (KeyValuePair<Guid, ChangeBlockCommand.MergePosChange> keyValuePair in this.parentBlockChanges)
				{
					designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(keyValuePair.Key);
					if (designTimeBlock != null)
					{
						designTimeBlock.X = keyValuePair.Value.prevX;
						designTimeBlock.Y = keyValuePair.Value.prevY;
					}
					else
					{
						string str2 = "Block with Id '";
						Guid key = keyValuePair.Key;
						throw new InvalidOperationException(str2 + key.ToString() + "' does not exit in Workflow.");
					}
				}
			}
		}

		private static int mergeHandle;

		private readonly IDesignTimeWorkflowModel workflowModel;

		private readonly PersistentWorkflowBlock oldBlock;

		private readonly string newDisplayName;

		private readonly WorkflowScheduleModes newScheduleMode;

		private readonly Guid modelId;

		private readonly Dictionary<Guid, ChangeBlockCommand.MergePosChange> parentBlockChanges;

		private double newPosX;

		private double newPosY;

		/// <summary>
		/// The field initializer runs when the command is constructed, so it fixes the merge group
		/// the command belongs to.
		/// </summary>
		private readonly int handle = ChangeBlockCommand.mergeHandle;

		/// <summary>
		/// Holds a merged block's position before the first merged move (readonly) and its latest
		/// target position (updated by later merges).
		/// </summary>
		private sealed class MergePosChange
		{
			public MergePosChange(double nextX, double nextY, double prevX, double prevY)
			{
				this.nextX = nextX;
				this.nextY = nextY;
				this.prevX = prevX;
				this.prevY = prevY;
			}

			public readonly double prevX;

			public readonly double prevY;

			public double nextX;

			public double nextY;
		}
	}

	/// <summary>
	/// Sets one or more property values on a block. Undo restores the whole block from a snapshot
	/// and re-links its connections instead of undoing each property separately.
	/// </summary>
	public class ChangeBlockPropertyCommand : AbstractCommand
	{
		public ChangeBlockPropertyCommand(IDesignTimeWorkflowModel model, Guid blockId, string propertyId, object value, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.propertyValueChanges = new List<BlockPropertyChange>();
			this.workflowModel = model;
			this.blockId = blockId;
			// The target identifier is compared case-insensitively. Only a command that touches
			// this property may be merged into the previous command.
			this.isBlockProperty = propertyId.Equals(ChangeBlockPropertyCommand.BlockPropertyTargetId, StringComparison.OrdinalIgnoreCase);
			this.propertyValueChanges.Add(new BlockPropertyChange(propertyId, value));
			this.AllowToMergeWithPrevious = this.isBlockProperty;
		}

		/// <summary>
		/// The command counts as touching the target property if any entry's identifier matches it,
		/// and only then may it merge.
		/// </summary>
		public ChangeBlockPropertyCommand(IDesignTimeWorkflowModel model, Guid blockId, IList<Tuple<string, object>> propertyValues, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.propertyValueChanges = new List<BlockPropertyChange>();
			this.workflowModel = model;
			this.blockId = blockId;
			for (int i = 0; i < propertyValues.Count; i++)
			{
				if (!this.isBlockProperty && propertyValues[i].Item1.Equals(ChangeBlockPropertyCommand.BlockPropertyTargetId, StringComparison.OrdinalIgnoreCase))
				{
					this.isBlockProperty = true;
				}
				this.propertyValueChanges.Add(new BlockPropertyChange(propertyValues[i].Item1, propertyValues[i].Item2));
			}
			this.AllowToMergeWithPrevious = this.isBlockProperty;
		}

		/// <summary>
		/// Merges only when the following command allows merging, targets the same block Id in the
		/// same model instance, and has the same number of changes with the same identifiers in the
		/// same order. The newer values then replace this command's values one by one.
		/// </summary>
		public override bool TryToMerge(ICommand followingCommand)
		{
			ChangeBlockPropertyCommand changeBlockPropertyCommand = followingCommand as ChangeBlockPropertyCommand;
			if (changeBlockPropertyCommand != null && changeBlockPropertyCommand.AllowToMergeWithPrevious && changeBlockPropertyCommand.blockId == this.blockId && changeBlockPropertyCommand.workflowModel == this.workflowModel && this.propertyValueChanges.Count == changeBlockPropertyCommand.propertyValueChanges.Count)
			{
				for (int i = 0; i < this.propertyValueChanges.Count; i++)
				{
					if (this.propertyValueChanges[i].Identifier != changeBlockPropertyCommand.propertyValueChanges[i].Identifier)
					{
						return false;
					}
				}
				for (int i = 0; i < this.propertyValueChanges.Count; i++)
				{
					this.propertyValueChanges[i].MergeFrom(changeBlockPropertyCommand.propertyValueChanges[i]);
				}
				return true;
			}
			return false;
		}

		public override string GetUndoDescription()
		{
			return "Set block properties";
		}

		public override string GetRedoDescription()
		{
			return "Set block properties";
		}

		/// <summary>
		/// Appends another change. It does not update whether the command counts as touching the
		/// target property, and it does not change whether the command may merge.
		/// </summary>
		public void AddPropertyChange(string propertyId, object value)
		{
			this.propertyValueChanges.Add(new BlockPropertyChange(propertyId, value));
		}

		/// <summary>
		/// Throws when the block is missing. Otherwise it snapshots the block, its connections and
		/// their signal flags before applying any change, so that undo can return to this state.
		/// </summary>
		protected override void ExecuteCore()
		{
			IDesignTimeBlock designTimeBlock = this.workflowModel.FindBlockByBlockId(this.blockId);
			if (designTimeBlock != null)
			{
				HashSet<IDesignTimeConnection> hashSet = new HashSet<IDesignTimeConnection>();
				this.persistBlock = PersistentModelWriter.SavePersistentBlock(designTimeBlock, hashSet);
				this.persistConnections = new List<PersistentWorkflowConnection>();
				this.persistSignalFlags = new List<PersistentWorkflowSignalFlag>();
				if (this.isBlockProperty)
				{
					// When the target property is involved, the block must have that property and
					// its value must be a string-description pair; otherwise this line throws.
					Torverex.Base.Data.StringDescriptionPair stringDescriptionPair = (Torverex.Base.Data.StringDescriptionPair)designTimeBlock.FindPropertyByIdentifier(ChangeBlockPropertyCommand.BlockPropertyTargetId).Value;
					this.savedBlockPropertyValue = stringDescriptionPair;
				}
				foreach (IDesignTimeConnection designTimeConnection in hashSet)
				{
					this.persistConnections.Add(PersistentModelWriter.SavePersistentConnection(designTimeConnection));
					if (designTimeConnection.SignalFlagId != Guid.Empty)
					{
						this.persistSignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(this.workflowModel.GetSignalFlag(designTimeConnection.SignalFlagId)));
					}
				}
				// Changes apply in list order. A change whose identifier the block lacks is
				// skipped, because its result is ignored.
				for (int i = 0; i < this.propertyValueChanges.Count; i++)
				{
					this.propertyValueChanges[i].Execute(designTimeBlock);
				}
				return;
			}
			throw new InvalidOperationException("Could not find block");
		}

		/// <summary>
		/// Recreates any saved signal flag that is missing from the model, reloads the block
		/// snapshot, re-makes the connections, and finally restores the saved target-property
		/// value.
		/// </summary>
		protected override void UnExecuteCore()
		{
			IDesignTimeBlock designTimeBlock = this.workflowModel.FindBlockByBlockId(this.blockId);
			if (designTimeBlock == null)
			{
				throw new InvalidOperationException("Could not find block");
			}
			// Flags are restored before the connections that refer to them by Id are re-made.
			foreach (PersistentWorkflowSignalFlag persistentWorkflowSignalFlag in this.persistSignalFlags)
			{
				if (this.workflowModel.GetSignalFlag(persistentWorkflowSignalFlag.Id) == null)
				{
					PersistentModelReader.LoadPersistentSignalFlag(this.workflowModel, persistentWorkflowSignalFlag, new List<IDesignTimePort>());
				}
			}
			// A failed load throws before any connection is touched.
			if (!designTimeBlock.LoadPersistentBlock(this.persistBlock, null, true))
			{
				throw new InvalidOperationException("Could not restore block");
			}
			for (int i = 0; i < this.persistConnections.Count; i++)
			{
				PersistentWorkflowConnection persistentWorkflowConnection = this.persistConnections[i];
				IDesignTimePort designTimePort = null;
				IDesignTimePort designTimePort2 = null;
				if (persistentWorkflowConnection.InBlockId == designTimeBlock.Id)
				{
					designTimePort = designTimeBlock.FindPortByIdentifier(persistentWorkflowConnection.InPortIdentifier);
					IDesignTimeBlock designTimeBlock2 = this.workflowModel.FindBlockByBlockId(persistentWorkflowConnection.OutBlockId);
					if (designTimeBlock2 != null)
					{
						designTimePort2 = designTimeBlock2.FindPortByIdentifier(persistentWorkflowConnection.OutPortIdentifier);
					}
				}
				else if (persistentWorkflowConnection.OutBlockId == designTimeBlock.Id)
				{
					designTimePort2 = designTimeBlock.FindPortByIdentifier(persistentWorkflowConnection.OutPortIdentifier);
					IDesignTimeBlock designTimeBlock3 = this.workflowModel.FindBlockByBlockId(persistentWorkflowConnection.InBlockId);
					if (designTimeBlock3 != null)
					{
						designTimePort = designTimeBlock3.FindPortByIdentifier(persistentWorkflowConnection.InPortIdentifier);
					}
				}
				if (designTimePort != null && designTimePort2 != null)
				{
					// Unlike the port commands, the saved flag Id is passed straight to Connect,
					// and for unflagged connections that Id is Guid.Empty.
					designTimePort.Connect(designTimePort2, persistentWorkflowConnection.SignalFlagId);
				}
			}
			// Runs after the snapshot load, so the saved target value is applied last and
			// overrides whatever the load left in that property.
			if (this.isBlockProperty)
			{
				IDesignTimeBlockProperty designTimeBlockProperty = designTimeBlock.FindPropertyByIdentifier(ChangeBlockPropertyCommand.BlockPropertyTargetId);
				if (designTimeBlockProperty != null)
				{
					designTimeBlockProperty.SetValue(this.savedBlockPropertyValue);
				}
			}
		}

		/// <summary>
		/// Both execute and undo are allowed only while the block is still in the model.
		/// </summary>
		protected override bool CoreCanExecute()
		{
			return this.workflowModel.FindBlockByBlockId(this.blockId) != null;
		}

		protected override bool CoreCanUnExecute()
		{
			return this.CoreCanExecute();
		}

		/// <summary>
		/// Identifier of the property whose edits may be merged. This command also saves and
		/// restores its value separately from the snapshot.
		/// </summary>
		public static readonly string BlockPropertyTargetId = "cgBlockPropertyTarget";

		private readonly IDesignTimeWorkflowModel workflowModel;

		private readonly Guid blockId;

		private readonly List<BlockPropertyChange> propertyValueChanges;

		private readonly bool isBlockProperty;

		private Torverex.Base.Data.StringDescriptionPair savedBlockPropertyValue;

		private PersistentWorkflowBlock persistBlock;

		private List<PersistentWorkflowConnection> persistConnections;

		private List<PersistentWorkflowSignalFlag> persistSignalFlags;
	}
}

using System;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using Sympholight.Timeline.Control;
using Sympholight.Commands.Layouts;

namespace Sympholight.Commands.Timeline
{
	/// <summary>
	/// Undoable command that moves and resizes one 2D effect item on the timeline; a drag produces
	/// many of these, which merge into one undo step.
	/// </summary>
	public class ResizeAndMoveSequenceItemCommand2D : AbstractCommand
	{
		#region Members
		/// <summary>
		/// Captured at construction from the layout move commands, so all commands created during
		/// the same move gesture share a handle and can merge.
		/// </summary>
		readonly int mergeHandle;

		/// <summary>
		/// Only the ID is kept, so each run looks the item up again in the content.
		/// </summary>
		readonly Guid sequenceItemID;

		readonly DesignTimeContent designContent;
		readonly TimeLineEditor timeLineEditor;

		/// <summary>
		/// The new position of the item.
		/// </summary>
		Vector2D newPosition;

		/// <summary>
		/// The new size of the item.
		/// </summary>
		Vector2D newSize;

		/// <summary>
		/// The old position of the item.
		/// </summary>
		Vector2D oldPosition;

		/// <summary>
		/// The old size of the item.
		/// </summary>
		Vector2D oldSize;
		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new ResizeAndMoveSequenceItemCommand2D.
		/// </summary>
		/// <param name="sequenceItem">Effekt</param>
		/// <param name="newPosition">The new position of the effect sequenz</param>
		/// <param name="newSize">The new size of the effect sequenz</param>
		/// <param name="timeLineEditor">Timeline editor</param>
		public ResizeAndMoveSequenceItemCommand2D(DesignTimeContentObject sequenceItem, Vector2D newPosition, Vector2D newSize, TimeLineEditor timeLineEditor)
			: base(A.RibbonTabSwitcher.FocusContent)
		{
			// Check type.
			if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
			{
				// Only 2D channel group effect items carry the position and size properties this
				// command reads and writes.
				throw new ArgumentException("A effect2dsequence item was expected.");
			}

			this.mergeHandle = CurrentMergeHandle;
			this.sequenceItemID = sequenceItem.ID;
			this.designContent = sequenceItem.Owner;
			this.newPosition = newPosition;
			this.newSize = newSize;
			this.timeLineEditor = timeLineEditor;
		}
		#endregion

		/// <summary>
		/// Gets the current merge handle of the move commands.
		/// </summary>
		static int CurrentMergeHandle
		{
			get
			{
				return MoveLayoutElementsCommand.CurrentMergeHandle;
			}
		}

		/// <summary>
		/// Checks if the two commands can be merged.
		/// </summary>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var command = followingCommand as ResizeAndMoveSequenceItemCommand2D;
			if (command != null)
			{
				// Commands merge only when both target the same item and were created under the
				// same move handle.
				if (this.sequenceItemID == command.sequenceItemID)
				{
					if (command.mergeHandle.Equals(this.mergeHandle))
					{
						// The merged command keeps its own old values and takes only the latest
						// target, so one undo returns to the state before the whole drag.
						this.newSize = command.newSize;
						this.newPosition = command.newPosition;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Executes a "Move and resize command" -> resizes and moves the sequence item in the timeline editors time sequence by changing it's scaling and position properties.
		/// </summary>
		protected override void ExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);
			// Old values are read on each execute, not in the constructor, so a redo after an undo
			// captures the state current at that moment.
			this.oldPosition = sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition);
			this.oldSize = sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize);
			sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, this.newPosition);
			sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize, this.newSize);
		}

		/// <summary>
		/// Undoes a "Move and resize command". The command -> resizes and moves the sequence item in the timeline editors time sequence by changing it's scaling and position properties back to it's state before the execute had been called.
		/// </summary>
		protected override void UnExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);

			// Selects the item first when the editor shows another sequence, so the undone change
			// is visible to the user.
			if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
			{
				this.timeLineEditor.SelectEffectItem(sequenceItem);
			}

			sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, this.oldPosition);
			sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize, this.oldSize);
		}
	}
}

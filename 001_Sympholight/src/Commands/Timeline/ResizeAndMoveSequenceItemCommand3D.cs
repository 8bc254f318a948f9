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
	/// Undoable command that moves and resizes one 3D effect item on the timeline; commands from
	/// one move gesture merge into a single undo step.
	/// </summary>
	public class ResizeAndMoveSequenceItemCommand3D : AbstractCommand
	{
		#region Members
		/// <summary>
		/// Taken from the layout move commands when constructed; equal handles mark commands that
		/// belong to the same gesture.
		/// </summary>
		readonly int mergeHandle;

		readonly Guid sequenceItemID;

		readonly DesignTimeContent designContent;
		readonly TimeLineEditor timeLineEditor;

		/// <summary>
		/// The new position of the item.
		/// </summary>
		Vector3D newPosition;

		/// <summary>
		/// The new size of the item.
		/// </summary>
		Vector3D newSize;

		/// <summary>
		/// The old position of the item.
		/// </summary>
		Vector3D oldPosition;

		/// <summary>
		/// The old size of the item.
		/// </summary>
		Vector3D oldSize;
		#endregion
		#region Constructor

		/// <summary>
		/// Creates a new ResizeAndMoveSequenceItemCommand3D.
		/// </summary>
		/// <param name="sequenceItem">Effekt</param>
		/// <param name="newPosition">The new position of the effect sequenz</param>
		/// <param name="newSize">The new size of the effect sequenz</param>
		/// <param name="timeLineEditor">Timeline editor</param>
		public ResizeAndMoveSequenceItemCommand3D(DesignTimeContentObject sequenceItem, Vector3D newPosition, Vector3D newSize, TimeLineEditor timeLineEditor)
			: base(A.RibbonTabSwitcher.FocusContent)
		{
			// Check type.
			if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
			{
				// Only 3D channel group effect items have the Vector3D position and size
				// properties used here.
				throw new ArgumentException("A effect3dsequence item was expected.");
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
		/// Checks if the following command can be merged into this one and if so takes over its new values.
		/// </summary>
		/// <param name="followingCommand">The command that follows this one.</param>
		/// <returns><c>true</c> if the commands have been merged, otherwise <c>false</c>.</returns>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var command = followingCommand as ResizeAndMoveSequenceItemCommand3D;
			if (command != null)
			{
				if (this.sequenceItemID == command.sequenceItemID)
				{
					// Both the item ID and the merge handle must match, so a new gesture on the
					// same item starts a separate undo step.
					if (command.mergeHandle.Equals(this.mergeHandle))
					{
						// Old position and size stay those of this first command, so undoing the
						// merged step restores the state before the gesture.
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
			// Captured at execute time so redo after undo records the values actually present
			// then.
			this.oldPosition = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition);
			this.oldSize = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, this.newPosition);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize, this.newSize);
		}

		/// <summary>
		/// Undoes a "Move and resize command". The command -> resizes and moves the sequence item in the timeline editors time sequence by changing it's scaling and position properties back to it's state before the execute had been called.
		/// </summary>
		protected override void UnExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);

			// Brings the affected item into view by selecting it when the editor currently shows
			// another sequence.
			if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
			{
				this.timeLineEditor.SelectEffectItem(sequenceItem);
			}

			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, this.oldPosition);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize, this.oldSize);
		}
	}
}

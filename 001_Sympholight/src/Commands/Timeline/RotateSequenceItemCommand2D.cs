using System;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Content.Model.Sequencer;
using Sympholight.Timeline.Control;
using Sympholight.Commands.Layouts;


namespace Sympholight.Commands.Timeline
{
	/// <summary>
	/// Undoable command that changes the Z rotation angle of one 2D effect item; commands from one
	/// rotate gesture merge.
	/// </summary>
	public class RotateSequenceItemCommand2D : AbstractCommand
	{
		#region Members

		/// <summary>
		/// Taken from the layout rotate commands, so commands from one rotation gesture share it.
		/// </summary>
		readonly int mergeHandle;
		readonly Guid sequenceItemID;
		readonly DesignTimeContent designContent;
		readonly TimeLineEditor timeLineEditor;

		double newRotationZ;

		double oldRotationZ;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new RotateSequenceItemCommand.
		/// </summary>
		/// <param name="sequenceItem">Effekt</param>
		/// <param name="rotationZ">New rotation of the effect sequenz</param>
		/// <param name="timeLineEditor">Timeline editor</param>
		public RotateSequenceItemCommand2D(DesignTimeContentObject sequenceItem, double rotationZ, TimeLineEditor timeLineEditor)
			: base(A.RibbonTabSwitcher.FocusContent)
		{
			// Check type.
			if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
			{
				throw new ArgumentException("A effect2dsequence item was expected.");
			}

			this.mergeHandle = CurrentMergeHandle;

			this.sequenceItemID = sequenceItem.ID;
			this.designContent = sequenceItem.Owner;
			this.newRotationZ = rotationZ;
			this.timeLineEditor = timeLineEditor;
		}

		#endregion

		/// <summary>
		/// Gets the current merge handle of the rotate commands.
		/// </summary>
		static int CurrentMergeHandle
		{
			get
			{
				return RotateLayoutElementsCommand.CurrentMergeHandle;
			}
		}

		/// <summary>
		/// Checks if the following command can be merged into this one and if so takes over its new rotation.
		/// </summary>
		/// <param name="followingCommand">The command that follows this one.</param>
		/// <returns><c>true</c> if the commands have been merged, otherwise <c>false</c>.</returns>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var command = followingCommand as RotateSequenceItemCommand2D;
			if (command != null)
			{
				// Compares this command's handle with the current handle rather than with the
				// following command's, so merging stops once a new rotate gesture starts.
				if (this.sequenceItemID == command.sequenceItemID && this.mergeHandle == CurrentMergeHandle)
				{
					// Only the target angle is taken over; the old angle is kept so undo restores
					// the angle before the whole rotation.
					this.newRotationZ = command.newRotationZ;

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Executes a "Rotation Command" -> turns the sequence item in the timeline editors time sequence by changing it's rotation(angle) property.
		/// </summary>
		protected override void ExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);
			// Read on every execute so a redo records the angle present at that time.
			this.oldRotationZ = sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle);
			sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle, this.newRotationZ);
		}

		/// <summary>
		/// Undoes a "Rotation Command" -> undos a "turn the sequence item in the timeline editors time sequence by changing it's rotation property" command by changing it's rotation property back to the state that was before the execute call has been made..
		/// </summary>
		protected override void UnExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);

			// Selects the item when the editor shows another sequence, so the reverted rotation is
			// visible.
			if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
			{
				this.timeLineEditor.SelectEffectItem(sequenceItem);
			}

			sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle, this.oldRotationZ);
		}
	}
}

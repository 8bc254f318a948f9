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
	/// Undoable command that sets the roll, tilt and pan of one 3D effect item; commands from one
	/// rotate gesture merge.
	/// </summary>
	public class RotateSequenceItemCommand3D : AbstractCommand
	{
		#region Members

		/// <summary>
		/// Taken from the layout rotate commands; equal to the current handle only while the same
		/// rotation gesture runs.
		/// </summary>
		readonly int mergeHandle;
		readonly Guid sequenceItemID;
		readonly DesignTimeContent designContent;
		readonly TimeLineEditor timeLineEditor;

		/// <summary>
		/// X, Y and Z map to the roll, tilt and pan properties of the item in that order.
		/// </summary>
		double newRotationX;

		double oldRotationX;

		double newRotationY;

		double oldRotationY;

		double newRotationZ;

		double oldRotationZ;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new RotateSequenceItemCommand.
		/// </summary>
		/// <param name="sequenceItem">Effekt</param>
		/// <param name="rotationX">X Rotation of the effect sequenz</param>
		/// <param name="rotationY">Y Rotation of the effect sequenz</param>
		/// <param name="rotationZ">New rotation of the effect sequenz</param>
		/// <param name="timeLineEditor">Timeline editor</param>
		public RotateSequenceItemCommand3D(DesignTimeContentObject sequenceItem,double rotationX, double rotationY, double rotationZ, TimeLineEditor timeLineEditor)
			: base(A.RibbonTabSwitcher.FocusContent)
		{
			// Check type.
			if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
			{
				throw new ArgumentException("A effect3dsequence item was expected.");
			}
			this.mergeHandle = CurrentMergeHandle;

			this.sequenceItemID = sequenceItem.ID;
			this.designContent = sequenceItem.Owner;
			this.newRotationX = rotationX;
			this.newRotationY = rotationY;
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
		/// Checks if the following command can be merged into this one and if so takes over its new rotations.
		/// </summary>
		/// <param name="followingCommand">The command that follows this one.</param>
		/// <returns><c>true</c> if the commands have been merged, otherwise <c>false</c>.</returns>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var command = followingCommand as RotateSequenceItemCommand3D;
			if (command != null)
			{
				// Checks the handle against the current rotate handle, not the following
				// command's, so a new gesture on the same item starts a separate undo step.
				if (this.sequenceItemID == command.sequenceItemID && this.mergeHandle == CurrentMergeHandle)
				{
					// All three target angles are replaced together; the old angles stay from the
					// first execute.
					this.newRotationX = command.newRotationX;
					this.newRotationY = command.newRotationY;
					this.newRotationZ = command.newRotationZ;

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Executes a "Rotation Command" -> turns the sequence item in the timeline editors time sequence by changing it's rotation(roll, tilt and pan) properties.
		/// </summary>
		protected override void ExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);
			// The old angles are read on each execute so a redo records the values present at that
			// moment.
			this.oldRotationX = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll);
			this.oldRotationY = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt);
			this.oldRotationZ = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan);

			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll, this.newRotationX);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt, this.newRotationY);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan, this.newRotationZ);
		}

		/// <summary>
		/// Undoes a "Rotation Command" -> undos a "turn the sequence item in the timeline editors time sequence by changing it's rotation properties" command by changing it's rotation properties back to the state that was before the execute call has been made..
		/// </summary>
		protected override void UnExecuteCore()
		{
			var sequenceItem = designContent.Find(sequenceItemID);

			// Selects the item when the editor shows another sequence, so the undone rotation is
			// visible.
			if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
			{
				this.timeLineEditor.SelectEffectItem(sequenceItem);
			}

			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll, this.oldRotationX);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt, this.oldRotationY);
			sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan, this.oldRotationZ);
		}
	}
}

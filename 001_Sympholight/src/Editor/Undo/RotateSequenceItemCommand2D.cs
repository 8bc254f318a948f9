namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Timeline.Control;
    using Sympholight.Undo;
    using SympholightCore.ContentModel;
    using SympholightCore.Effects.Model.Sequencer;

    /// <summary>
    /// Provides the undo/redo implementation for rotating the on-stage locked fixtures by changing the Z-Rotation of an TimeLineEffect2D item.
    /// </summary>
    public class RotateSequenceItemCommand2D : AbstractCommand
    {
        /// <summary>
        /// Merge handle.
        /// </summary>
        private readonly int handle;

        /// <summary>
        /// The ID of the sequence effect item.
        /// </summary>
        private readonly Guid sequenceItemID;

        /// <summary>
        /// The DesignTimeContent containing the effect item.
        /// </summary>
        private readonly DesignTimeContent content;

        /// <summary>
        /// Reference to the timelineditor for selecting the effect item after restoring originalPosition and originalvalue
        /// as it would otherwise by default only update the currently selected one.
        /// </summary>
        private readonly TimeLineEditor timeLineEditor;

        /// <summary>
        /// The new rotation of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private double newRotation;

        /// <summary>
        /// The old rotation of the effect item from before the execution of the command.
        /// </summary>
        private double originalValue;

        /// <summary>
        /// Creates a new instance of the RotateSequenceItemCommand2D command.
        /// </summary>
        /// <param name="sequenceItem">The effect item to be resized.</param>
        /// <param name="rotationZ">The new Z-Rotation for the effect item.</param>
        /// <param name="timeLineEditor">The timelineEditor for selecting the effect item after performing undo/redo.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        /// <exception cref="ArgumentException"/>
        public RotateSequenceItemCommand2D(DesignTimeContentObject sequenceItem, double rotationZ, TimeLineEditor timeLineEditor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                throw new ArgumentException("Effect item must be of ChannelGroupEffect2DSequenceItem type.");
            }

            // The handle comes from RotateLayoutElementsCommand, so rotation of an item shares the
            // rotation drag boundaries.
            this.handle = RotateLayoutElementsCommand.CurrentMergeHandle;

            this.sequenceItemID = sequenceItem.ID;
            this.content = sequenceItem.Owner;

            this.newRotation = rotationZ;

            this.timeLineEditor = timeLineEditor;
        }

        /// <summary>
        /// Updates the newRotation value of this command with that of the Command following immediately after.
        /// Value copy only as zooming and panning of effect item is just performed on the visuals.
        /// </summary>
        /// <param name="followingCommand">Another command.</param>
        /// <returns>True if the command was merged; false otherwise.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            RotateSequenceItemCommand2D followingMoveCommand = followingCommand as RotateSequenceItemCommand2D;
            if (followingMoveCommand != null && this.sequenceItemID == followingMoveCommand.sequenceItemID)
            {
                // The merge check compares this command's handle with the current global counter,
                // not with the following command's handle, so once the counter moves on, no later
                // command merges into this one.
                if (this.handle == RotateLayoutElementsCommand.CurrentMergeHandle)
                {
                    // Only the target angle is replaced; originalValue stays from the first
                    // execute.
                    this.newRotation = followingMoveCommand.newRotation;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Performs the Execute operation by sets the effect item to the new rotation.
        /// </summary>
        protected override void ExecuteCore()
        {
            DesignTimeContentObject di = this.content.Find(this.sequenceItemID);
            // The original angle is captured on each execute, before it is overwritten.
            this.originalValue = di.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle);
            di.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle, this.newRotation);
        }

        /// <summary>
        /// Performs the UnExecute operation (undo) by resetting the effect item to the origin rotation (from before execution).
        /// </summary>
        protected override void UnExecuteCore()
        {
            DesignTimeContentObject di = this.content.Find(this.sequenceItemID);

            // The item is selected first when it is not the current sequence, so that the restored
            // angle is shown.
            if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
            {
                this.timeLineEditor.SelectEffectItem(di);
            }

            di.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle, this.originalValue);
        }
    }
}

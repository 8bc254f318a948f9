namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Timeline.Control;
    using Sympholight.Undo;
    using SympholightCore.ContentModel;
    using SympholightCore.Effects.Model.Sequencer;

    /// <summary>
    /// Provides the undo/redo implementation for rotating the on-stage locked fixtures by changing the XYZ-Rotation of an TimeLineEffect3D item.
    /// </summary>
    public class RotateSequenceItemCommand3D : AbstractCommand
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
        /// The new Roll of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private double newRoll;

        /// <summary>
        /// The new Tilt of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private double newTilt;

        /// <summary>
        /// The new Pan of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private double newPan;

        /// <summary>
        /// The old Pan of the effect item from before the execution of the command.
        /// </summary>
        private double originalPan;

        /// <summary>
        /// The old Tilt of the effect item from before the execution of the command.
        /// </summary>
        private double originalTilt;

        /// <summary>
        /// The old Roll of the effect item from before the execution of the command.
        /// </summary>
        private double originalRoll;

        /// <summary>
        /// Whether the original angles have been captured by the first execution.
        /// </summary>
        private bool originalsCaptured;

        /// <summary>
        /// Creates a new instance of the RotateSequenceItemCommand3D command.
        /// </summary>
        /// <param name="sequenceItem">The effect item to be resized.</param>
        /// <param name="rotationX">The new X-Rotation for the effect item.</param>
        /// <param name="rotationY">The new Y-Rotation for the effect item.</param>
        /// <param name="rotationZ">The new Z-Rotation for the effect item.</param>
        /// <param name="timeLineEditor">The timelineEditor for selecting the effect item after performing undo/redo.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        /// <exception cref="ArgumentException"/>
        public RotateSequenceItemCommand3D(DesignTimeContentObject sequenceItem, double rotationX, double rotationY, double rotationZ, TimeLineEditor timeLineEditor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                throw new ArgumentException("Effect item must be of ChannelGroupEffect3DSequenceItem type.");
            }

            // The handle comes from the relative rotate counter, so this command shares its merge
            // boundaries.
            this.handle = RotateLayoutElementsCommand.CurrentMergeHandle;

            this.sequenceItemID = sequenceItem.ID;
            this.content = sequenceItem.Owner;

            // X maps to roll, Y maps to tilt and Z maps to pan.
            this.newRoll = rotationX;
            this.newTilt = rotationY;
            this.newPan = rotationZ;

            this.timeLineEditor = timeLineEditor;
        }

        /// <summary>
        /// Updates the newRotation values of this command with that of the Command following immediately after.
        /// Value copy only as rotating of the effect item is just performed on the visuals.
        /// </summary>
        /// <param name="followingCommand">Another command.</param>
        /// <returns>True if the command was merged; false otherwise.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            RotateSequenceItemCommand3D followingMoveCommand = followingCommand as RotateSequenceItemCommand3D;
            if (followingMoveCommand != null && this.sequenceItemID == followingMoveCommand.sequenceItemID)
            {
                // Merging depends on the global counter still being equal to the handle taken at
                // construction, not on the following command's handle.
                if (this.handle == RotateLayoutElementsCommand.CurrentMergeHandle)
                {
                    // All three target angles are replaced; the originals from the first execute
                    // are kept, so one undo covers the whole drag.
                    this.newRoll = followingMoveCommand.newRoll;
                    this.newTilt = followingMoveCommand.newTilt;
                    this.newPan = followingMoveCommand.newPan;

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
            // All three original angles are read before any is written, so none of the captured
            // values is already overwritten.
            if (!this.originalsCaptured)
            {
                this.originalRoll = di.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll);
                this.originalTilt = di.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt);
                this.originalPan = di.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan);
                this.originalsCaptured = true;
            }

            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll, this.newRoll);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt, this.newTilt);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan, this.newPan);
        }

        /// <summary>
        /// Performs the UnExecute operation (undo) by resetting the effect item to the origin rotation (from before execution).
        /// </summary>
        protected override void UnExecuteCore()
        {
            DesignTimeContentObject di = this.content.Find(this.sequenceItemID);

            // The item is selected first when it is not the current sequence, so that the restored
            // angles appear on the shown item.
            if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
            {
                this.timeLineEditor.SelectEffectItem(di);
            }

            // Restoring uses the same roll, tilt, pan order as execute.
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll, this.originalRoll);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt, this.originalTilt);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan, this.originalPan);
        }
    }
}

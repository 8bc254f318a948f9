namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Timeline.Control;
    using Sympholight.Undo;
    using SympholightCore.Arrangement;
    using SympholightCore.ContentModel;
    using SympholightCore.Effects.Model.Sequencer;

    /// <summary>
    /// Provides the undo/redo implementation for resizing as well as moving
    /// the position of an effect item in the given sequence.
    ///
    /// Resizing of an effect item modifies the position and the size of the
    /// effect item including the locked fixture channel group, but does not
    /// resize the layout elements.
    /// </summary>
    public class ResizeAndMoveSequenceItemCommand3D : AbstractCommand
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
        /// The new position of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private Vector3D newPosition;

        /// <summary>
        /// The new size of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private Vector3D newSize;

        /// <summary>
        /// The old position of the effect item from before the execution of the command.
        /// </summary>
        private Vector3D originalPosition;

        /// <summary>
        /// The old size of the effect item from before the execution of the command.
        /// </summary>
        private Vector3D originalSize;

        /// <summary>
        /// Creates a new instance of the ResizeAndMoveSequenceItemCommand3D command.
        /// </summary>
        /// <param name="sequenceItem">The effect item to be resized.</param>
        /// <param name="newPosition">The new position for the effect item.</param>
        /// <param name="newSize">The new size for the effect item.</param>
        /// <param name="timeLineEditor">The timelineEditor for selecting the effect item after performing undo/redo.</param>
        /// <exception cref="ArgumentException"/>
        public ResizeAndMoveSequenceItemCommand3D(DesignTimeContentObject sequenceItem, Vector3D newPosition, Vector3D newSize, TimeLineEditor timeLineEditor)
            : base(CommandManager.FocusContent)
        {
            // Only 3D channel-group sequence items are accepted, because execute and undo use the
            // 3D position and size properties.
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                throw new ArgumentException("Effect item must be of ChannelGroupEffect3DSequenceItem type.");
            }

            // The handle comes from MoveLayoutElementsCommand, so this command shares the merge
            // boundaries of the layout move drags.
            this.handle = MergeHandle;

            this.sequenceItemID = sequenceItem.ID;
            this.content = sequenceItem.Owner;

            this.newPosition = newPosition;
            this.newSize = newSize;

            this.timeLineEditor = timeLineEditor;
        }

        /// <summary>
        /// Gets the current merge handle of the move commands.
        /// </summary>
        private static int MergeHandle
        {
            get
            {
                return MoveLayoutElementsCommand.CurrentMergeHandle;
            }
        }

        /// <summary>
        /// Updates the newPosition and newSize value of this command with that of the Command following immediately after.
        /// Value copy only as zooming and panning of effect item is just performed on the visuals.
        /// </summary>
        /// <param name="followingCommand">Another command.</param>
        /// <returns>True if the command was merged; false otherwise.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            ResizeAndMoveSequenceItemCommand3D followingMoveCommand = followingCommand as ResizeAndMoveSequenceItemCommand3D;
            // Both the item ID and the handle must match; a command for another item is never
            // absorbed.
            if (followingMoveCommand != null && this.sequenceItemID == followingMoveCommand.sequenceItemID)
            {
                if (followingMoveCommand.handle.Equals(this.handle))
                {
                    // Only the new target values are replaced; the captured originals remain, so
                    // undo returns to the state before the first step of the drag.
                    this.newSize = followingMoveCommand.newSize;
                    this.newPosition = followingMoveCommand.newPosition;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Performs the Execute operation by sets the effect item to the new position and size.
        /// </summary>
        protected override void ExecuteCore()
        {
            DesignTimeContentObject di = this.content.Find(this.sequenceItemID);
            // Originals are read on each execute, so redo after undo captures the current values
            // again.
            this.originalPosition = di.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition);
            this.originalSize = di.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, this.newPosition);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize, this.newSize);
        }

        /// <summary>
        /// Performs the UnExecute operation (undo) by resetting the effect item to the origin position and size (from before execution).
        /// </summary>
        protected override void UnExecuteCore()
        {
            DesignTimeContentObject di = this.content.Find(this.sequenceItemID);

            // The item is selected first when it is not the current sequence, so that the undo is
            // shown on the affected item.
            if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
            {
                this.timeLineEditor.SelectEffectItem(di);
            }

            // Restoring uses the same position-then-size order as execute.
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, this.originalPosition);
            di.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize, this.originalSize);
        }
    }
}

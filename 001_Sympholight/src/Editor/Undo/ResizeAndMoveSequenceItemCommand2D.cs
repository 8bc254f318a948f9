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
    public class ResizeAndMoveSequenceItemCommand2D : AbstractCommand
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
        /// Reference to the timeLineEditor for selecting the effect item after restoring originalPosition and originalvalue
        /// as it would otherwise by default only update the currently selected one.
        /// </summary>
        private readonly TimeLineEditor timeLineEditor;

        /// <summary>
        /// The new position of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private Vector2D newPosition;

        /// <summary>
        /// The new size of the effect item. Is updated and subsequently executed when merging.
        /// </summary>
        private Vector2D newSize;

        /// <summary>
        /// The old position of the effect item from before the execution of the command.
        /// </summary>
        private Vector2D originalPosition;

        /// <summary>
        /// The old size of the effect item from before the execution of the command.
        /// </summary>
        private Vector2D originalSize;

        /// <summary>
        /// Creates a new instance of the ResizeAndMoveSequenceItemCommand2D command.
        /// </summary>
        /// <param name="sequenceItem">The effect item to be resized.</param>
        /// <param name="newPosition">The new position for the effect item.</param>
        /// <param name="newSize">The new size for the effect item.</param>
        /// <param name="timeLineEditor">Reference to the timeLinEditor for selecting the effect item after performing undo/redo.</param>
        /// <exception cref="ArgumentException"/>
        public ResizeAndMoveSequenceItemCommand2D(DesignTimeContentObject sequenceItem, Vector2D newPosition, Vector2D newSize, TimeLineEditor timeLineEditor)
            : base(CommandManager.FocusContent)
        {
            // Only 2D channel-group sequence items are accepted, because execute and undo read and
            // write the 2D position and size properties.
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                throw new ArgumentException("Effect item must be of ChannelGroupEffect2DSequenceItem type.");
            }

            // The handle is read from MoveLayoutElementsCommand, so 2D item drags share the merge
            // boundaries of the layout move commands.
            this.handle = MergeHandle;

            // The item is stored by ID and its owning content, and is found again on each execute
            // and undo instead of keeping the object.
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
            ResizeAndMoveSequenceItemCommand2D followingMoveCommand = followingCommand as ResizeAndMoveSequenceItemCommand2D;
            // Merging needs the same sequence item and the same handle, so dragging a different
            // item starts a new undo step.
            if (followingMoveCommand != null && this.sequenceItemID == followingMoveCommand.sequenceItemID)
            {
                if (followingMoveCommand.handle.Equals(this.handle))
                {
                    // Only the target values are taken over; originalPosition and originalSize
                    // stay from the first execute, so one undo covers the whole drag.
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
            // The originals are captured just before they are overwritten, so each execute records
            // the state that it replaces.
            this.originalPosition = di.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition);
            this.originalSize = di.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize);
            di.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, this.newPosition);
            di.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize, this.newSize);
        }

        /// <summary>
        /// Performs the UnExecute operation (undo) by resetting the effect item to the origin position and size (from before execution).
        /// </summary>
        protected override void UnExecuteCore()
        {
            DesignTimeContentObject di = this.content.Find(this.sequenceItemID);

            // The current sequence ID is compared with the item ID; when they differ, the item is
            // selected first so that the restored values appear on the shown item.
            if (this.timeLineEditor.CurrentSequence.ID != this.sequenceItemID)
            {
                this.timeLineEditor.SelectEffectItem(di);
            }

            // Position is written before size, the same order that execute uses.
            di.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, this.originalPosition);
            di.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize, this.originalSize);
        }
    }
}

/*
 * Moves a 2D channel group sequence item to a new position as an undoable command, and folds a run
 * of moves of the same item into one undo step. The item is held as an ID plus its owner and is
 * looked up again on every execute or undo. Undo writes back the position that was read when the
 * first command was built.
 */
using Sympholight.Timeline.Control;
using Sympholight.Undo;
using SympholightCore.Arrangement;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Model.Sequencer;
using System;

namespace Sympholight.Editor.Undo
{
    public class MoveSequenceItemCommand2D : AbstractCommand
    {
        readonly Guid sequenceItemId;
        readonly DesignTimeContent parent;
        readonly Vector2D ownerPosition;
        Vector2D newPosition;
        readonly TimeLineEditor timeLineEditor;
        readonly int mergeHandle;

        public MoveSequenceItemCommand2D(DesignTimeContentObject sequenceItem, Vector2D newPosition, TimeLineEditor timeLineEditor) : base(null)
        {
            // Only items whose content class is a kind of the 2D sequence item class are accepted;
            // anything else throws before any state is captured.
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
                throw new ArgumentException("The Layout Elements must be of the Type \"ChannelGroupEffect2DSequenceItem.Class\"");

            mergeHandle = MoveLayoutElementsCommand.CurrentMergeHandle;
            sequenceItemId = sequenceItem.ID;
            parent = sequenceItem.Owner;
            ownerPosition = sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition);
            this.newPosition = newPosition;
            this.timeLineEditor = timeLineEditor;
        }

        public override bool TryToMerge(ICommand followingCommand)
        {
            var move = followingCommand as MoveSequenceItemCommand2D;
            // Merges only when both commands target the same item and the shared merge handle
            // still equals the value captured at construction. For example, moves to 1, then 2,
            // then 3 under one handle become one command that executes to 3 and undoes to the
            // starting position.
            if (move != null && sequenceItemId == move.sequenceItemId && mergeHandle == MoveLayoutElementsCommand.CurrentMergeHandle)
            {
                this.newPosition = move.newPosition;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            parent.Find(sequenceItemId).SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, newPosition);
        }
        protected override void UnExecuteCore()
        {
            var sequenceItem = parent.Find(sequenceItemId);
            // The item is selected in the timeline editor before its position is restored, unless
            // the editor's current sequence ID equals the item ID.
            if (timeLineEditor.CurrentSequence.ID != sequenceItemId)
                timeLineEditor.SelectEffectItem(sequenceItem);
            sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, ownerPosition);
        }
    }
}

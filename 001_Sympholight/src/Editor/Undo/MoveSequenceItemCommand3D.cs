using Sympholight.Timeline.Control;
using Sympholight.Undo;
using SympholightCore.Arrangement;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Model.Sequencer;
using System;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// Describes a command, that changes the position of a 3D sequence item and allows to undo or redo this command
    /// <remarks>
    /// The <see cref="TryToMerge"/> behaviour is similar to the <see cref="MoveLayoutElementsCommand"/>.
    /// Small changes of the position of a channel group doesn't creat new undo commands but changes the newPosition value of the existing one.
    /// </remarks>
    /// </summary>
    /// <seealso cref="Sympholight.Undo.AbstractCommand" />
    public class MoveSequenceItemCommand3D : AbstractCommand
    {
        readonly Guid sequenceItemId;
        readonly DesignTimeContent parent;
        readonly Vector3D ownerPosition;
        Vector3D newPosition;
        readonly TimeLineEditor timeLineEditor;
        readonly int mergeHandle;

        public MoveSequenceItemCommand3D(DesignTimeContentObject sequenceItem, Vector3D newPosition, TimeLineEditor timeLineEditor) : base(null)
        {
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
                throw new ArgumentException("The Layout Elements must be of the Type \"ChannelGroupEffect3DSequenceItem.Class\"");

            // Shares the layout element merge handle, so sequence item moves and layout element
            // moves follow the same grouping into undo steps.
            mergeHandle = MoveLayoutElementsCommand.CurrentMergeHandle;
            sequenceItemId = sequenceItem.ID;
            parent = sequenceItem.Owner;
            // Initial 3D position kept for undo; later merged moves only replace newPosition, so
            // one undo reverts the whole drag.
            ownerPosition = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition);
            this.newPosition = newPosition;
            this.timeLineEditor = timeLineEditor;
        }

        public override bool TryToMerge(ICommand followingCommand)
        {
            var move = followingCommand as MoveSequenceItemCommand3D;
            // A following move merges only when it targets the same item and the merge handle has
            // not advanced since this command was created.
            if (move != null && sequenceItemId == move.sequenceItemId && mergeHandle == MoveLayoutElementsCommand.CurrentMergeHandle)
            {
                this.newPosition = move.newPosition;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            // Resolved by ID through the owner each time rather than kept as a reference, so redo
            // finds the item as it currently exists.
            parent.Find(sequenceItemId).SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, newPosition);
        }
        protected override void UnExecuteCore()
        {
            var sequenceItem = parent.Find(sequenceItemId);
            // The timeline is switched to the item before restoring it, so the undone change is
            // visible to the user.
            if (timeLineEditor.CurrentSequence.ID != sequenceItemId)
                timeLineEditor.SelectEffectItem(sequenceItem);
            sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, ownerPosition);
        }
    }
}

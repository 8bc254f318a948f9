using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>Undo and redo capable command for updating Position, Length and Offset of an item.</summary>
    public class MoveItemCommand : AbstractCommand
    {
        private readonly TimeLineEditor editor;
        private readonly Guid layoutID;
        private readonly long originalPosition;
        private readonly long originalLength;
        private readonly long originalOffset;

        private long targetPosition;
        private long targetLength;
        private long targetOffset;

        public MoveItemCommand(TimelineLayoutItem layoutItem, long targetPosition, long targetSize, long targetOffset, TimeLineEditor editor, CommandManager.FocusDelegate focus
            , bool allowMerging = true)
        : base(focus)
        {
            this.editor = editor;
            layoutID = layoutItem.ID;
            originalPosition = layoutItem.Start;
            originalLength = layoutItem.Length;
            this.originalOffset = layoutItem.Offset;
            this.targetPosition = targetPosition;
            this.targetLength = targetSize;
            this.targetOffset = targetOffset;
            AllowToMergeWithPrevious = allowMerging;
        }

        /// <summary>
        /// If the same item is removed right after a move, the move's target is reset to the
        /// original values. Redo then puts the item back where it started before the removal runs.
        /// Successive moves of one item merge, and the newest target wins.
        /// </summary>
        public override bool TryToMerge(ICommand followingCommand)
        {
            if (!AllowToMergeWithPrevious)
            {
                return false;
            }

            if (followingCommand is RemoveItemCommand nextClass && nextClass.ItemId == layoutID)
            {
                targetPosition = this.originalPosition;
                targetOffset = this.originalOffset;
                targetLength = this.originalLength;
                return true;
            }

            if ((followingCommand is MoveItemCommand castedCommand) && (layoutID == castedCommand.layoutID))
            {
                targetPosition = castedCommand.targetPosition;
                targetLength = castedCommand.targetLength;
                targetOffset = castedCommand.targetOffset;
                return true;
            }

            return false;
        }

        protected override void ExecuteCore()
        {
            SetLayoutItem(targetPosition, targetLength, targetOffset);
        }

        protected override void UnExecuteCore()
        {
            SetLayoutItem(originalPosition, originalLength, originalOffset);
        }

        /// <summary>
        /// The item is looked up again by its layout ID on every run. Nothing is applied when the
        /// item has no content, or when the item's layer context no longer matches the context of
        /// its track's layer.
        /// </summary>
        private void SetLayoutItem(long position, long length, long offset)
        {
            var item = editor.FindTreeItemFromTimeline(layoutID) as TimelineLayoutItem;
            if (item?.Content != null)
            {

                if (item?.ItemViewModel?.EffectItem?.ParentLayer?.Context == null ||
                    item.ItemViewModel.EffectItem.ParentLayer.Context != ((TimelineLayoutTrack)item.Parent).TrackVm.Layer.Context)
                {
                    return;
                }

                // The model timing and the view model change inside one update bracket, so the
                // editor refreshes once with consistent values.
                editor.BeginUpdate();
                item.SetTimes(position, length, offset);
                if (item.ItemViewModel != null)
                {
                    item.ItemViewModel.Start = position;
                    item.ItemViewModel.Length = length;
                    editor.RefreshItem(item.ItemViewModel);
                }

                editor.EndUpdate();
            }
        }
    }
}

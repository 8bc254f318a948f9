/*
 * Moves or resizes a timeline layout item as an undoable step and merges later moves of the same
 * item into this one. Its start, length and offset at construction are kept for undo. Move writes
 * the values into the item's content, multiplied by 50. It then refreshes the layout item and its
 * timeline item with the unmultiplied values, all between suspend and resume calls on the editor.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Model;
using SympholightCore.Sequencer.ContentModel;
using ICommand = Sympholight.Undo.ICommand;

namespace Sympholight.Timeline.Control.Undo
{
	public class MoveItemCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly Guid _itemID;
		private readonly long _oldPosition;
		private readonly long _oldSize;
		private readonly long _oldOffset;
		private long _targetPosition;
		private long _targetSize;
		private long _targetOffset;

		public MoveItemCommand(
			TimelineLayoutItem layoutItem,
			long targetPosition,
			long targetSize,
			long targetOffset,
			TimeLineEditor editor,
			CommandManager.FocusDelegate focus)
			:base(focus)
		{
			_editor = editor;
			_itemID = layoutItem.ID;

			_oldPosition = layoutItem.Start;
			_oldSize = layoutItem.Length;
			_oldOffset = layoutItem.Offset;

			_targetPosition = targetPosition;
			_targetSize = targetSize;
			_targetOffset = targetOffset;
			AllowToMergeWithPrevious = true;
		}

		public override bool TryToMerge(ICommand followingCommand)
		{
			var c = followingCommand as MoveItemCommand;
			if (c != null && _itemID == c._itemID)
			{
				// All three targets come from the later command, while the old values stay those
				// captured by the first command.
				_targetPosition = c._targetPosition;
				_targetSize = c._targetSize;
				_targetOffset = c._targetOffset;
				return true;
			}
			return false;
		}

		protected override void ExecuteCore()
		{
			Move(_targetPosition, _targetSize, _targetOffset);
		}

		protected override void UnExecuteCore()
		{
			Move(_oldPosition, _oldSize, _oldOffset);
		}

		private void Move(long position, long size, long offset)
		{
			var layoutItem = _editor.FindTimelineLayoutModelObject(_itemID) as TimelineLayoutItem;
			if (layoutItem?.Content == null)	
				return;

			_editor.SuspendUpdateTimelineItem();

			var content = layoutItem.Content;

			// The layout values are multiplied by 50 before they reach the content, so a position
			// of 12 is stored as a start of 600.
			if (content.Type.ContentClass.IsKindOf(SequenceItem.Class))
			{
				content.SetPropertyValue(SequenceItem.PropertyStart, 50 * position);
				content.SetPropertyValue(SequenceItem.PropertyLength, 50 * size);
				content.SetPropertyValue(SequenceItem.PropertyOffset, 50 * offset);
			}
			else if (content.Type.ContentClass.IsKindOf(EffectLayer.Class))
			{
				content.SetPropertyValue(EffectLayer.PropertyStart, 50 * position);
				content.SetPropertyValue(EffectLayer.PropertyLength, 50 * size);
			}

			layoutItem.UpdateItem();
			if (layoutItem.TimelineItem != null)
			{
				layoutItem.TimelineItem.Start = position;
				layoutItem.TimelineItem.Length = size;
				_editor.UpdateTimelineItem(layoutItem.TimelineItem);
			}
			_editor.ResumeUpdateTimelineItem();
		}
	}
}

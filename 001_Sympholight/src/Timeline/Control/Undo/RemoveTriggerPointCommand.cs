/*
 * Detaches a trigger point from a sequence's collection as an undoable step and attaches it again
 * on undo, finding both by ID on each run. Unlike CreateTriggerPointCommand, execute does not
 * remove the point from the design-time content.
 */
using Sympholight.Timeline.Control.Model;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Sequencer.ContentModel;
using System;
using ICommand = Sympholight.Undo.ICommand;

namespace Sympholight.Timeline.Control.Undo
{
	public class RemoveTriggerPointCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _designTimeContent;
		private readonly Guid _triggerPointId;
		private readonly Guid _sequenceId;

		public RemoveTriggerPointCommand(DesignTimeContentObject triggerPoint, Guid sequence, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_designTimeContent = triggerPoint.Owner;
			_triggerPointId = triggerPoint.ID;
			_sequenceId = sequence;
		}

		protected override void ExecuteCore()
		{
			var sequence = _designTimeContent.Find(_sequenceId);
			var triggerPoint = _designTimeContent.Find(_triggerPointId);

			if (sequence == null || triggerPoint == null)
				return;
			// The reference taken here is paired with the Release in UnExecuteCore, which runs
			// only after the point is back in the collection.
			triggerPoint.AddReference();
			sequence.GetProperty(Sequence.PropertyTriggerPoints).RemoveCollectionValue(triggerPoint);

			_editor.RemoveTimelineItem(triggerPoint);
			_editor.UpdateTimelineItemFromModel();
		}

		protected override void UnExecuteCore()
		{
			var sequence = _designTimeContent.Find(_sequenceId);
			var triggerPoint = _designTimeContent.Find(_triggerPointId);

			if (sequence == null || triggerPoint == null)
				return;
			sequence.GetProperty(Sequence.PropertyTriggerPoints).AddCollectionValue(triggerPoint);
			triggerPoint.Release();

			// Undo recreates the timeline item as well as restoring the point in the sequence
			// collection.
			_editor.AddTriggerPointItem(triggerPoint);
			_editor.UpdateTimelineItemFromModel();
		}
	}
}

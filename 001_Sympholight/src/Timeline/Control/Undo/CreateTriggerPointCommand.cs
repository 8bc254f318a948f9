/*
 * Adds a trigger point to a sequence as an undoable step and takes it away again on undo. The
 * constructor records only IDs and the position. Execute and undo look the sequence and the point
 * up in the design-time content on every run. They make their model and timeline changes between
 * SuspendUpdateTimelineItem and ResumeUpdateTimelineItem on the editor.
 */
using Sympholight.Timeline.Control.Model;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Sequencer.ContentModel;
using System;

namespace Sympholight.Timeline.Control.Undo
{
	public class CreateTriggerPointCommand : AbstractCommand
	{
		private readonly DesignTimeContent _designTimeContent;
		private readonly TimeLineEditor _editor;
		private readonly Guid _sequenceId;
		private readonly long _position;
		private readonly Guid _triggerPointId;

		internal CreateTriggerPointCommand(
			long position,
			DesignTimeContentObject sequence,
			TimeLineEditor editor,
			CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_designTimeContent = sequence.Owner;
			_editor = editor;
			_sequenceId = sequence.ID;
			_position = position;
			// The ID is fixed once here, so every redo recreates the point under the same ID and
			// UnExecuteCore can find it again by that ID.
			_triggerPointId = Guid.NewGuid();
		}

		protected override void ExecuteCore()
		{
			var sequence = _designTimeContent.Find(_sequenceId);
			// If the sequence can no longer be found, nothing happens, and updates are never
			// suspended.
			if (sequence == null)
				return;
			_editor.SuspendUpdateTimelineItem();
			var triggerPoint = _designTimeContent.CreateObject(SequenceTriggerPoint.Type, _triggerPointId);

			triggerPoint.SetPropertyValue(SequenceTriggerPoint.PropertyPosition, _position);
			sequence.GetProperty(Sequence.PropertyTriggerPoints).AddCollectionValue(triggerPoint);


			// Set Unique name
			var identifier = sequence.GetPropertyValue(BaseContentClass.PropertyIdentifier);
			var displayname = sequence.GetPropertyValue(BaseContentClass.PropertyDisplayName);

			// The proposed identifier is the sequence identifier, then the type identifier, each
			// followed by an underscore: Seq1 and TriggerPoint give Seq1_TriggerPoint_.
			// GetUniqueIdentifier turns this into the name actually stored.
			var proposedIdentifier = identifier + "_" + triggerPoint.Type.Identifier + "_";
			var uniqueIdentifier = _designTimeContent.GetUniqueIdentifier(triggerPoint.Type, proposedIdentifier);
			triggerPoint.SetPropertyValue(BaseContentClass.PropertyIdentifier, uniqueIdentifier);

			// Every occurrence of the sequence identifier in the unique name is replaced by the
			// sequence display name. If the unique name is Seq1_TriggerPoint_3 and the sequence is
			// shown as Intro, the result is Intro_TriggerPoint_3.
			var newDisplayName = uniqueIdentifier.Replace(identifier, displayname);

			triggerPoint.SetPropertyValue(BaseContentClass.PropertyDisplayName, newDisplayName);

			_editor.AddTriggerPointItem(triggerPoint);
			_editor.UpdateTimelineItemFromModel();
			_editor.ResumeUpdateTimelineItem();
		}

		protected override void UnExecuteCore()
		{
			var sequence = _designTimeContent.Find(_sequenceId);
			var triggerPoint = _designTimeContent.Find(_triggerPointId);

			if (sequence == null || triggerPoint == null)
				return;
			_editor.SuspendUpdateTimelineItem();
			// Undo detaches the point from the sequence collection before removing it from the
			// content and from the timeline.
			sequence.GetProperty(Sequence.PropertyTriggerPoints).RemoveCollectionValue(triggerPoint);
			_designTimeContent.Remove(triggerPoint);

			_editor.RemoveTimelineItem(triggerPoint);
			_editor.UpdateTimelineItemFromModel();
			_editor.ResumeUpdateTimelineItem();
		}
	}
}

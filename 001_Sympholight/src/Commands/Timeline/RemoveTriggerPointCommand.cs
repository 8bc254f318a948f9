/*
 * Removes a trigger point from the editor's current sequence and recreates it on undo. The
 * constructor saves the point's identifier, position and display name. Execute finds the point in
 * the trigger point collection by identifier, removes it from that collection and removes its cue
 * from the editor. Undo creates a new SequenceTriggerPoint with a fresh ID in the same container
 * and restores the saved values. It then adds the point to the collection and adds a cue for it.
 * Because the recreated point has a new ID, only the identifier string links it to the point that
 * was removed.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which removes a trigger point from the timeline
    /// </summary>
    public class RemoveTriggerPointCommand : AbstractCommand
    {

        /// <summary>
        /// the timeline editor
        /// </summary>
        private readonly TimeLineEditor _timeLineEditor;
        /// <summary>
        /// Design time container for the trigger point
        /// </summary>
        private readonly DesignTimeContent m_designTimeContent;

        /// <summary>
        /// the trigger point position
        /// </summary>
        private readonly long _position;

        /// <summary>
        /// the trigger point identifier
        /// </summary>
        private readonly string m_identifier;
        /// <summary>
        /// the trigger point name
        /// </summary>
        private readonly string m_name;

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="triggerPoint">Triggerpoint which shall be removed</param>
        /// <param name="editor">Timeline editor</param>
        /// <param name="focus">delegate which handles focus</param>
        public RemoveTriggerPointCommand(DesignTimeContentObject triggerPoint, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _timeLineEditor = editor;
            m_designTimeContent = triggerPoint.Owner;
            m_identifier = triggerPoint.GetPropertyValue(BaseContentClass.PropertyIdentifier);
            _position = triggerPoint.GetPropertyValue(SequenceTriggerPoint.PropertyPosition);
            m_name = triggerPoint.GetPropertyValue(BaseContentClass.PropertyDisplayName);
        }

        protected override void ExecuteCore()
        {
            // Execute acts on whichever sequence the editor has current when it runs, not on a
            // sequence stored at construction.
            DesignTimeContentObject sequence = _timeLineEditor.CurrentSequence;
            var triggerPoints = sequence.GetProperty(Sequence.PropertyTriggerPoints);

            DesignTimeContentObject triggerPoint = null;
            foreach (DesignTimeContentObject tp in triggerPoints.Value.Elements)
            {
                string id = tp.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                // The first point with a matching identifier is removed, and if none matches,
                // execute does nothing.
                if (id.Equals(m_identifier))
                {
                    triggerPoint = tp;
                    break;
                }
            }

            if (triggerPoint != null)
            {
                // The point gets an extra reference before it is taken out of the collection.
                triggerPoint.AddReference();
                DesignTimeProperty property = sequence.GetProperty(Sequence.PropertyTriggerPoints);
                // The collection removal happens only when the property is an
                // ObjectRefCollectionDesignTimeProperty, while the cue is removed in either case.
                if (property is ObjectRefCollectionDesignTimeProperty reproperty)
                {
                    reproperty.RemoveCollectionValue(triggerPoint);
                }
                // remove the timelinetrack manually to avoid the item view is recreated
                _timeLineEditor.RemoveObjectCue(triggerPoint);
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject sequence = _timeLineEditor.CurrentSequence;
            // A new Guid is generated, so the restored point has a different ID from the removed
            // one.
            DesignTimeContentObject triggerPoint = m_designTimeContent.CreateObject(SequenceTriggerPoint.Type, Guid.NewGuid());

            if (sequence != null && triggerPoint != null)
            {
                // All the property writes and the cue creation below happen while modified-flag
                // monitoring is off.
                _timeLineEditor.DisableModifiedFlagMonitoring();
                // The position is set before the point joins the collection, while the identifier
                // and display name are set after it has joined.
                triggerPoint.SetPropertyValue(SequenceTriggerPoint.PropertyPosition, _position);
                DesignTimeProperty property = sequence.GetProperty(Sequence.PropertyTriggerPoints);
                if (property is ObjectRefCollectionDesignTimeProperty reproperty)
                {
                    reproperty.AddCollectionValue(triggerPoint);
                }

                triggerPoint.SetPropertyValue(BaseContentClass.PropertyIdentifier, m_identifier);
                triggerPoint.SetPropertyValue(BaseContentClass.PropertyDisplayName, m_name);
                // The cue is added last, once the point carries its restored identifier and name.
                _timeLineEditor.AddObjectCue(triggerPoint);
                _timeLineEditor.EnableModifiedFlagMonitoring();
            }
        }
    }
}

using System;
using Torverex.Content.Model;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Moves a trigger point of the current sequence.
    /// </summary>
    /// <seealso cref="Sympholight.Commands.AbstractCommand" />
    public class MoveTriggerPointCommand : AbstractCommand
    {
        /// <summary>
        /// The time line editor
        /// </summary>
        private readonly TimeLineEditor m_timelineEditor;

        /// <summary>
        /// The trigger point unique identifier.
        /// </summary>
        private readonly Guid m_triggerPointUid;

        /// <summary>
        /// The old position.
        /// </summary>
        private readonly long m_oldPosition;

        /// <summary>
        /// The new position.
        /// </summary>
        private long m_newPosition;

        /// <summary>
        /// The trigger point identifier
        /// </summary>
        private readonly string m_triggerPointID;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveTriggerPointCommand"/> class.
        /// </summary>
        /// <param name="triggerPoint">The trigger point.</param>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="editor">The editor.</param>
        /// <param name="focus">The focus.</param>
        public MoveTriggerPointCommand(DesignTimeContentObject triggerPoint, long targetPosition, 
            TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // The trigger point is captured by both ID and identifier: ID is used for merging and
            // the identifier for the lookup.
            m_timelineEditor = editor;
            m_triggerPointUid = triggerPoint.ID;
            m_oldPosition = triggerPoint.GetPropertyValue(SequenceTriggerPoint.PropertyPosition);
            m_newPosition = targetPosition;
            m_triggerPointID = triggerPoint.GetPropertyValue(BaseContentClass.PropertyIdentifier);
        }

        /// <summary>
        /// Try to merge the command with the given command.
        /// </summary>
        /// <param name="followingCommand">The command to merge with.</param>
        /// <returns>True if the commands could be merged; otherwise false.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as MoveTriggerPointCommand;
            // Merging keeps the first old position and takes only the latest target, so one undo
            // reverts the whole drag.
            if (command != null && m_triggerPointUid == command.m_triggerPointUid)
            {
                m_newPosition = command.m_newPosition;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Performs the custom actions that must be made when the command is executed.
        /// </summary>
        protected override void ExecuteCore()
        {
            SetPosition(m_newPosition);
        }

        /// <summary>
        /// Performs the custom actions that must be made when the command is unexecuted.
        /// </summary>
        protected override void UnExecuteCore()
        {
            SetPosition(m_oldPosition);
        }

        /// <summary>
        /// Sets the trigger point to the target position.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        private void SetPosition(long targetPosition)
        {
            // The lookup happens again on every execute and undo, so this depends on
            // CurrentSequence being the sequence the point belongs to.
            var triggerPointProperty =
                m_timelineEditor.CurrentSequence.GetProperty(Sequence.PropertyTriggerPoints);
            var triggerPoints = triggerPointProperty.Value.Elements;

            DesignTimeContentObject triggerPoint = null;
            foreach (var item in triggerPoints)
            {
                if (item.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(m_triggerPointID))
                {
                    triggerPoint = item;
                    break;
                }
            }

            // If the point is not found, nothing changes and no refresh is done.
            if (triggerPoint != null)
            {
                m_timelineEditor.ResetSelectedCue();
                triggerPoint.SetPropertyValue(SequenceTriggerPoint.PropertyPosition, targetPosition);
                // The model value is set first, and then the view's position is set to the same
                // value.
                m_timelineEditor.RefreshTriggerPointPosition(triggerPoint).PositionInMs = targetPosition;
                m_timelineEditor.RefreshCompleteTimeLineLayout();
                m_timelineEditor.RefreshTimedCue();
            }
        }
    }
}

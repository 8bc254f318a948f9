/*
 * Moves a sequence trigger point to a new position as an undoable command. The constructor records
 * the point's ID, its identifier string and its current position. Execute and undo call
 * MoveTriggerPointTo with the target or the old position. That helper finds the point in the
 * editor's sequence by identifier, writes the position into the content object and its view, then
 * resumes updates and refreshes. Consecutive moves of the same point ID merge into one undo step.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which moves a trigger point within the timeline
    /// </summary>
    internal sealed class MoveTriggerPointCommand : AbstractCommand
    {
        private readonly TriggerPointEditor _triggerPointEditor;
        private readonly Guid _triggerPointId;
        private readonly long _oldPosition;
        /// <summary>
        /// Used by MoveTriggerPointTo to find the point, while the stored ID is used only for
        /// merging.
        /// </summary>
        private readonly string _identifier;
        private long _targetPosition;

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="triggerPoint">trigger point to move</param>
        /// <param name="targetPosition">target position</param>
        /// <param name="triggerPointEditor">editor which shows the trigger points</param>
        /// <param name="focus">delegate which handles focus</param>
        public MoveTriggerPointCommand(DesignTimeContentObject triggerPoint, long targetPosition, TriggerPointEditor triggerPointEditor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _triggerPointEditor = triggerPointEditor;
            _triggerPointId = triggerPoint.ID;
            _oldPosition = triggerPoint.GetPropertyValue(SequenceTriggerPoint.PropertyPosition);
            _targetPosition = targetPosition;
            _identifier = triggerPoint.GetPropertyValue(BaseContentClass.PropertyIdentifier);
        }

        public override bool TryToMerge(ICommand followingCommand)
        {
            MoveTriggerPointCommand command = followingCommand as MoveTriggerPointCommand;
            // Merging compares IDs only and has no merge handle, so every following move of the
            // same point folds in. Example: 1000→1500 and then 1500→2000 become one command from
            // 1000 to 2000.
            if (command != null && _triggerPointId == command._triggerPointId)
            {
                _targetPosition = command._targetPosition;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            MoveTriggerPointTo(_targetPosition);
        }

        protected override void UnExecuteCore()
        {
            MoveTriggerPointTo(_oldPosition);
        }

        /// <summary>
        /// Helper function which moves the trigger point to the passed position
        /// </summary>
        /// <param name="position">new position</param>
        private void MoveTriggerPointTo(long position)
        {
            // The trigger point collection is read from the editor's current Sequence on every
            // call, not cached.
            var triggerPoints = (ObjectRefCollectionDesignTimeProperty)_triggerPointEditor.Sequence.GetProperty(Sequence.PropertyTriggerPoints);

            DesignTimeContentObject triggerPoint = null;
            foreach (DesignTimeContentObject tp in triggerPoints.Value.Elements)
            {
                // The first point whose identifier equals the stored string is taken, and if none
                // matches the method changes nothing.
                if (tp.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(_identifier))
                {
                    triggerPoint = tp;
                    break;
                }
            }

            if (triggerPoint != null)
            {
                _triggerPointEditor.SuspendUpdates();
                // The content object and the view's PositionInMs get the same value, with no unit
                // conversion.
                triggerPoint.SetPropertyValue(SequenceTriggerPoint.PropertyPosition, position);
                _triggerPointEditor.GetTriggerPointView(triggerPoint).PositionInMs = position;
                _triggerPointEditor.ResumeUpdates();
                // Here the refresh follows the resume, which is the opposite order from the end
                // bracket in MoveTriggerPointBracketCommand.
                _triggerPointEditor.RefreshTriggerPoints();
            }
        }
    }
}

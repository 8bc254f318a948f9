/*
 * Marks the start and the end of a batch of trigger point moves in the undo history. Executing the
 * start bracket suspends the trigger point editor's updates. Executing the end bracket refreshes
 * the trigger points and resumes updates. Undo reverses each effect: undoing the end suspends
 * again, and undoing the start refreshes and resumes.
 */
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which marks the start or the end of moving trigger points
    /// </summary>
    internal sealed class MoveTriggerPointBracketCommand : AbstractCommand
    {
        private readonly TriggerPointEditor _triggerPointEditor;
        private readonly bool _isStart;

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="isStart">true for the start of the move, false for its end</param>
        /// <param name="triggerPointEditor">editor which shows the trigger points</param>
        /// <param name="focus">delegate which handles focus</param>
        public MoveTriggerPointBracketCommand(bool isStart, TriggerPointEditor triggerPointEditor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _triggerPointEditor = triggerPointEditor;
            _isStart = isStart;
        }

        protected override void ExecuteCore()
        {
            if (_isStart)
            {
                _triggerPointEditor.SuspendUpdates();
                return;
            }
            // Refresh runs while updates are still suspended, and resume follows it.
            _triggerPointEditor.RefreshTriggerPoints();
            _triggerPointEditor.ResumeUpdates();
        }

        protected override void UnExecuteCore()
        {
            if (_isStart)
            {
                _triggerPointEditor.RefreshTriggerPoints();
                _triggerPointEditor.ResumeUpdates();
                return;
            }
            _triggerPointEditor.SuspendUpdates();
        }
    }
}

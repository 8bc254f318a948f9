using System;
using System.Linq;
using Torverex.Content.Model;
using Sympholight.Annotations;
using Sympholight.Timeline;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Moves a cue. The space is automatically connected to the previous cue.
    /// </summary>
    public class MoveCueCommand : AbstractCommand
    {
        /// <summary>
        /// The old length.
        /// </summary>
        private readonly long m_oldLength;
        
        /// <summary>
        /// The target length.
        /// </summary>
        private long m_newLength;

        /// <summary>
        /// The identifier of the cue to move.
        /// </summary>
        private readonly string m_cueId;

        /// <summary>
        /// The time line editor.
        /// </summary>
        private readonly TimeLineEditor m_timeLineEditor;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveCueCommand"/> class.
        /// </summary>
        /// <param name="cue">The cue to move.</param>
        /// <param name="targetLength">Length of the target.</param>
        /// <param name="editor">The time line editor.</param>
        /// <param name="focus">The focus element.</param>
        public MoveCueCommand(DesignTimeContentObject cue, long targetLength, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            m_timeLineEditor = editor;
            m_oldLength = cue.GetPropertyValue(SequenceCue.PropertyLength);
            m_cueId = cue.GetPropertyValue(BaseContentClass.PropertyIdentifier);
            m_newLength = targetLength;
            // Consecutive drags of the same cue collapse into one undo step.
            AllowToMergeWithPrevious = true;
        }

        /// <summary>
        /// Keeps this command's original old length and takes only the later target, so one undo
        /// returns to where the whole drag began.
        /// </summary>
        public override bool TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as MoveCueCommand;
            if (command != null && m_cueId == command.m_cueId)
            {
                m_newLength = command.m_newLength;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            Move(m_newLength);
        }

        protected override void UnExecuteCore()
        {
            Move(m_oldLength);
        }

        /// <summary>
        /// Silently does nothing if the cue is no longer in the current sequence.
        /// </summary>
        private void Move(long length)
        {
            // The cue is looked up again on every call because only its identifier is held, not
            // the object.
            var cue = FindCue(m_timeLineEditor.CurrentSequence, m_cueId);
            if (cue != null)
            {
                m_timeLineEditor.ResetSelectedCue();
                cue.SetPropertyValue(SequenceCue.PropertyLength, length);
                m_timeLineEditor.RefreshTimedCue();
                m_timeLineEditor.RefreshCompleteTimeLineLayout();
            }
        }

        /// <summary>
        /// Finds the cue with the specified identifier.
        /// </summary>
        /// <param name="sequence">The sequence containing the cues.</param>
        /// <param name="identifier">The identifier of the searched cue.</param>
        /// <returns>The cue or null if no cue has been found.</returns>
        private static DesignTimeContentObject FindCue(DesignTimeContentObject sequence, [NotNull] string identifier)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            var cues = sequence.GetProperty(Sequence.PropertyCues).Value.Elements;
            return cues.FirstOrDefault(cue => cue.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(identifier));
        }
    }
}

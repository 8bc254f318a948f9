using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Removes or re-adds the cue in the time line.
    /// </summary>
    public class RemoveCueCommand : AbstractCommand
    {
        /// <summary>
        /// The time line editor.
        /// </summary>
        private readonly TimeLineEditor m_timeLineEditor;

        /// <summary>
        /// Flag to indicate if the start cue has to be removed/added (true) or the end one (false).
        /// </summary>
        private readonly bool m_start;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveCueCommand"/> class.
        /// </summary>
        /// <param name="start">if set to <c>true</c> [start].</param>
        /// <param name="editor">The time line editor</param>
        /// <param name="focus">The focus element.</param>
        public RemoveCueCommand(bool start, TimeLineEditor editor,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            m_timeLineEditor = editor;
            m_start = start;
        }

        /// <summary>
        /// This command changes no data; only the refresh differs. Execute and undo swap roles
        /// depending on m_start, so a start and end pair brackets an operation.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (m_start)
            {
                m_timeLineEditor.ResetSelectedCue();
            }
            else
            {
                m_timeLineEditor.RefreshTimedCue();
                m_timeLineEditor.RefreshCompleteTimeLineLayout();
            }
        }

        /// <summary>
        /// Undo mirrors execute: the start command refreshes on undo, and the end command resets on
        /// undo.
        /// </summary>
        protected override void UnExecuteCore()
        {
            if (m_start)
            {
                m_timeLineEditor.RefreshTimedCue();
                m_timeLineEditor.RefreshCompleteTimeLineLayout();
            }
            else
            {
                m_timeLineEditor.ResetSelectedCue();
            }
        }
    }
}

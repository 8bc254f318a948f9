using System;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Opens a sequence of the show's content in the timeline; undo opens the one shown before.
    /// </summary>
    internal sealed class LoadSequenceFromDatabaseCommand : AbstractCommand
    {
        private readonly Guid _sequenceId;
        private readonly Guid _previousSequenceId;
        private readonly TimelineCloneEditor _editor;

        public LoadSequenceFromDatabaseCommand(Guid sequenceId, Guid previousSequenceId, TimelineCloneEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _sequenceId = sequenceId;
            _previousSequenceId = previousSequenceId;
            _editor = editor;
        }

        protected override void ExecuteCore()
        {
            _editor.SetEditedSequence(_editor.OriginalContent.Find(_sequenceId));
        }

        protected override void UnExecuteCore()
        {
            _editor.SetEditedSequence(_editor.OriginalContent.Find(_previousSequenceId));
        }
    }
}

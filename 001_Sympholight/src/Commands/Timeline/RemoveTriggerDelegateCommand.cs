using System;
using Torverex.Content;
using Torverex.Content.Model;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Comes before the commands that remove unused triggers' items from the original sequences:
    /// the timeline lets go of its clone of the edited sequence (the runtime content is cleaned up),
    /// so no clone keeps removed items; undo, run after those items are back, shows the sequence again.
    /// </summary>
    public class RemoveTriggerDelegateCommand : AbstractCommand
    {
        private readonly TimelineCloneEditor _editor;
        private readonly DesignTimeContent _content;
        private readonly Guid _sequenceId;

        public RemoveTriggerDelegateCommand(TimelineCloneEditor editor, DesignTimeContent content, RuntimeContent runtimeContent)
            : base(TimelineCommandHelper.TabSelector)
        {
            _editor = editor;
            _content = content;
            // The runtime content is the editor's own; its RemoveEditedSequence cleans it up.
            _sequenceId = editor.OriginalSequence?.ID ?? Guid.Empty;
        }

        protected override void ExecuteCore()
        {
            _editor.RemoveEditedSequence();
        }

        protected override void UnExecuteCore()
        {
            _editor.SetEditedSequence(_content.Find(_sequenceId));
        }
    }
}

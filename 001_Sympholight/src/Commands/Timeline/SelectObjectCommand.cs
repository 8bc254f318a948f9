using System;
using System.Collections.Generic;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Selects an object of the show's content (a scene, a sequence) in the timeline editor's
    /// selection; undo selects the one selected before. An ID in no object (Guid.Empty) selects nothing.
    /// </summary>
    internal sealed class SelectObjectCommand : AbstractCommand
    {
        private readonly Guid _objectId;
        private readonly Guid _previousObjectId;
        private readonly TimelineCloneEditor _editor;

        public SelectObjectCommand(Guid objectId, Guid previousObjectId, TimelineCloneEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _objectId = objectId;
            _previousObjectId = previousObjectId;
            _editor = editor;
        }

        protected override void ExecuteCore()
        {
            Select(_objectId);
        }

        protected override void UnExecuteCore()
        {
            Select(_previousObjectId);
        }

        private void Select(Guid id)
        {
            var obj = _editor.OriginalContent.Find(id);
            _editor.Editor.UpdateCurrentSelectedItems(obj == null ? null : new List<object> { obj });
        }
    }
}

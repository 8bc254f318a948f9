using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Selects a container of the show's content (a sequence) together with the given child
    /// triggers it still finds in the content, in the timeline editor's selection; undo selects
    /// nothing. A container in no object selects nothing.
    /// </summary>
    internal sealed class SelectContainerCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        private readonly Guid _containerId;
        private readonly Guid[] _childIds;
        private readonly TimeLineEditor _editor;

        public SelectContainerCommand(DesignTimeContent content, Guid containerId, IList<Guid> childIds, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _content = content;
            _containerId = containerId;
            // The list is copied: the caller changes it afterwards.
            _childIds = new List<Guid>(childIds).ToArray();
            _editor = editor;
        }

        protected override void ExecuteCore()
        {
            var container = _content.Find(_containerId);
            if (container == null)
            {
                _editor.UpdateCurrentSelectedItems(null);
                return;
            }

            var selection = new List<object> { container };
            foreach (var id in _childIds)
            {
                var child = _content.Find(id);
                if (child != null)
                {
                    selection.Add(child);
                }
            }
            _editor.UpdateCurrentSelectedItems(selection);
        }

        protected override void UnExecuteCore()
        {
            _editor.UpdateCurrentSelectedItems(null);
        }
    }
}

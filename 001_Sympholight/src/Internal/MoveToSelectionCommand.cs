/*
 * Moves editor focus between two content objects in the clone editor's original content. Execute
 * focuses the source and undo focuses the destination, each after clearing top-level focus.
 * Nothing happens if the object looked up no longer exists.
 */
using System;
using Torverex.Content.Model;
using Sympholight.Commands;
using Sympholight.Editor;
using Sympholight.Timeline.Control;
using Sympholight.Wave3D.LayoutLayers;
using Sympholight.Commands.Layouts;

namespace Sympholight.Internal
{
    internal sealed class MoveToSelectionCommand : AbstractCommand
    {
        private readonly TimelineCloneEditor _editor;
        private readonly DesignTimeContent _originalDesignTimeContent;
        private readonly Guid _sourceId;
        private readonly Guid _destinationId;

        public MoveToSelectionCommand(Guid sourceId, Guid destinationId, TimelineCloneEditor editor, CommandManager.FocusDelegate focus) : base(focus)
        {
            _editor = editor;
            _originalDesignTimeContent = _editor.OriginalContent;
            _sourceId = sourceId;
            _destinationId = destinationId;
            // Marked as mergeable with the previous command; both directions only change focus and
            // never edit content.
            AllowToMergeWithPrevious = true;
        }

        protected override void ExecuteCore()
        {
            // Lookups use the original content captured at construction, not the clone.
            var childSecReferenced = _originalDesignTimeContent.Find(_sourceId);
            if (childSecReferenced != null)
            {
                _editor.TopLevelClearFocus();
                _editor.RefreshOpReferencesAndFocusSec(childSecReferenced);
            }
        }

        protected override void UnExecuteCore()
        {
            var childSecReferenced = _originalDesignTimeContent.Find(_destinationId);
            if (childSecReferenced != null)
            {
                _editor.TopLevelClearFocus();
                _editor.RefreshOpReferencesAndFocusSec(childSecReferenced);
            }
        }
    }
}

/*
 * Moves a track to another child index within its layout item as an undoable command. The
 * constructor records the track ID, the parent item ID, the track's current index among the
 * parent's children and the target index. Execute and undo both go through MoveTrackTo. On every
 * call it looks up both objects in the editor again by ID, so the command keeps no references to
 * tree objects. The undo and redo descriptions are fixed strings.
 */
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which moves a track within the timeline
    /// </summary>
    public class MoveTrackCommand : AbstractCommand
    {
        private readonly TimeLineEditor m_editor;
        /// <summary>
        /// id of the TimelineLayoutTrack to be moved
        /// </summary>
        private readonly Guid m_movingTrackId;
        /// <summary>
        /// id of the TimelineLayoutItem containing the track "to be moved"
        /// </summary>
        private readonly Guid m_layoutItemId;
        /// <summary>
        /// the old track index
        /// </summary>
        private readonly int m_oldIndex;
        /// <summary>
        /// the new track index
        /// </summary>
        private readonly int m_targetIndex;

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="track">Track to move</param>
        /// <param name="parent">TimelineLayoutItem which current contains the track</param>
        /// <param name="targetIndex">target index</param>
        /// <param name="editor">timeline editor</param>
        /// <param name="focus">delegate which handles focus</param>
        public MoveTrackCommand(TimelineLayoutTrack track, TimelineLayoutItem parent, int targetIndex, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            m_editor = editor;
            m_movingTrackId = track.ID;
            m_layoutItemId = parent.ID;
            // The old index is read before any move, so undo returns the track to the slot it had
            // when the command was built.
            m_oldIndex = parent.Children.IndexOf(track);
            m_targetIndex = targetIndex;
        }

        /// <summary>
        /// Returns a description for the copmmand when it allows undo operation
        /// </summary>
        /// <returns></returns>
        public override string GetUndoDescription()
        {
            return "Move track back";
        }

        /// <summary>
        /// Returns a description for the copmmand when it allows redo operation
        /// </summary>
        /// <returns></returns>
        public override string GetRedoDescription()
        {
            return "Move track";
        }


        protected override void ExecuteCore()
        {
            MoveTrackTo(m_targetIndex);
        }

        protected override void UnExecuteCore()
        {
            MoveTrackTo(m_oldIndex);
        }

        private void MoveTrackTo(int index)
        {
            TimelineLayoutItem parent = m_editor.FindTreeItemFromTimeline(m_layoutItemId) as TimelineLayoutItem;
            TimelineLayoutTrack track = m_editor.FindTreeItemFromTimeline(m_movingTrackId) as TimelineLayoutTrack;

            // If either ID no longer resolves to the expected type, the move is skipped without
            // any change or error.
            if (parent != null && track != null)
            {
                m_editor.DisableModifiedFlagMonitoring();

                // Removal comes before insertion, so the index applies to the child list without
                // the track. Example: children A,B,C with A moved to 2 become B,C and then B,C,A.
                parent.RemoveChild(track);
                parent.InsertChild(track, index);

                // Track visibility is reapplied after the reorder and before monitoring is turned
                // back on.
                m_editor.ApplyTrackVisibility();
                m_editor.EnableModifiedFlagMonitoring();
            }
        }
    }
}

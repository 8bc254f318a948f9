/*
 * Removes a track from its layout item and rebuilds it on undo. On its first run, execute saves
 * the track to a PersistentTimelineLayoutTrack. It then records the track's index among the
 * parent's children and asks the editor to remove it. Undo reads a new track from the saved data
 * and inserts it at the recorded index. An index of -1 marks a failed removal and blocks undo. The
 * design-time content used for rebuilding is taken from the editor at construction.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using SympholightCore;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using System;
using System.Collections.Generic;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which removes the passed track form the timeline.
    /// </summary>
    public class RemoveTrackCommand : AbstractCommand
    {
        private readonly TimeLineEditor _editor;
        private readonly Guid m_layoutParentId;
        private readonly Guid m_trackId;
        private readonly DesignTimeContent m_designTimeContext;
        /// <summary>
        /// Holds its default until execute runs, and is set to -1 when the editor's removal fails,
        /// which makes CoreCanUnExecute return false.
        /// </summary>
        private int _index;
        private PersistentTimelineLayoutTrack _trackData;

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="track">Track which shall be removed</param>
        /// <param name="editor">timeline editor</param>
        /// <param name="focus">delegate which handles focus</param>
        public RemoveTrackCommand(TrackVM track, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = editor;
            m_layoutParentId = track.TrackModel.Parent.ID;
            m_trackId = track.TrackModel.ID;
            m_designTimeContext = _editor.GetCurrentDesignTimeContent();
        }

        protected override void ExecuteCore()
        {
            TimelineLayoutItem parent = _editor.FindTreeItemFromTimeline(m_layoutParentId) as TimelineLayoutItem;
            TimelineLayoutTrack track = _editor.FindTreeItemFromTimeline(m_trackId) as TimelineLayoutTrack;

            if (track != null)
            {
                // The snapshot is taken once, so a redo removes the track again without
                // overwriting the first copy.
                if (_trackData == null)
                {
                    _trackData = new PersistentTimelineLayoutTrack { Items = new List<PersistentTimelineLayoutItem>() };
                    PersistentTimelineLayoutModelWriter.SaveTrack(track, _trackData);
                }

                // The index and the removal both need the parent, so when the parent is not found
                // the track stays where it is.
                if (parent != null)
                {
                    _index = parent.Children.IndexOf(track);
                    if (!(_editor.RemoveTrackFromTimeline(track)))
                    {
                        // A false return from the editor marks the removal as failed, so undo does
                        // nothing.
                        _index = -1;
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            if (_index >= 0 && _trackData != null)
            {
                TimelineLayoutItem parent = _editor.FindTreeItemFromTimeline(m_layoutParentId) as TimelineLayoutItem;
                // Each undo builds a fresh track object from the snapshot, using the content
                // captured in the constructor.
                TimelineLayoutTrack track = A.PersistentTimelineLayoutModelReader.ReadTrack(_trackData, m_designTimeContext, _editor, null);
                if (parent != null && track != null)
                {
                    // Reinsertion uses the index from before removal. Example: a track removed
                    // from position 1 of A,T,B comes back between A and B.
                    _editor.InsertTrackInTimeline(parent, track, _index);
                }
            }
        }

        protected override bool CoreCanExecute()
        {
            // Checks only that the editor and both IDs are set, while execute itself checks
            // whether the track still exists.
            return _editor != null && m_layoutParentId != Guid.Empty && m_trackId != Guid.Empty;
        }

        protected override bool CoreCanUnExecute()
        {
            return _index >= 0 && _trackData != null;
        }
    }
}

/*
 * Moves one animation keyframe to a new timeline position as an undoable command. The constructor
 * records the parent item ID, the track's index within that parent's AnimationTracks, the keyframe
 * index and the current position. Execute and undo both call MoveKeyframeTo, passing the target
 * position or the old position. Each call finds the keyframe again from these IDs and indexes
 * rather than through held references. Consecutive moves of the same keyframe merge, so only the
 * first old position and the last target remain.
 */
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which moves a keyframe within the timeline
    /// </summary>
    public class MoveKeyframeCommand : AbstractCommand
    {
        private readonly TimeLineEditor m_editor;
        private readonly Guid m_parentID;
        private readonly int m_trackIndex;
        private readonly int m_keyFrameIndex;
        private readonly long m_oldPosition;
        /// <summary>
        /// Not readonly because TryToMerge overwrites it with the target of a later command.
        /// </summary>
        private long m_targetPosition;

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="track">track which contains the keyframe</param>
        /// <param name="keyFrame">keyframe</param>
        /// <param name="tagetPosition">target position</param>
        /// <param name="focus">delegate which handles focus</param>
        public MoveKeyframeCommand(TimelineLayoutAnimationTrack track, KeyFrameVM keyFrame, long tagetPosition, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            m_editor = track.Editor;
            // Store current data
            m_parentID = track.Parent.ID;
            // Only the index is kept, and MoveKeyframeTo looks the track up again through the
            // parent ID, so this index must still point to the same track when undo or redo runs.
            m_trackIndex = ((TimelineLayoutItem)track.Parent).AnimationTracks.IndexOf(track);
            m_oldPosition = keyFrame.Position;
            m_keyFrameIndex = keyFrame.Index;
            // Store new value
            m_targetPosition = tagetPosition;
        }

        public override bool TryToMerge(ICommand followingCommand)
        {
            // Merges when the following command names the same parent, track index and keyframe
            // index. Example: moves 100→200 and then 200→350 leave one command with old 100 and
            // target 350, so a single undo returns the keyframe to 100.
            MoveKeyframeCommand command = followingCommand as MoveKeyframeCommand;
            if (command != null
                && m_parentID == command.m_parentID
                && m_trackIndex == command.m_trackIndex
                && m_keyFrameIndex == command.m_keyFrameIndex)
            {
                m_targetPosition = command.m_targetPosition;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            MoveKeyframeTo(m_targetPosition);
        }

        protected override void UnExecuteCore()
        {
            MoveKeyframeTo(m_oldPosition);
        }

        /// <summary>
        /// Helper function which moves a keyframe to the passed position
        /// </summary>
        /// <param name="position">new position</param>
        private void MoveKeyframeTo(long position)
        {
            TimelineLayoutObject obj = m_editor.FindTreeItemFromTimeline(m_parentID);
            TimelineLayoutItem parent = obj as TimelineLayoutItem;
            // The Count check skips the move when the parent now has fewer tracks than the stored
            // index needs, and nothing changes in that case.
            if (parent != null && parent.AnimationTracks.Count > m_trackIndex)
            {
                TimelineLayoutAnimationTrack track = parent.AnimationTracks[m_trackIndex];
                // Changes made between Disable and Enable are kept out of the editor's
                // modified-flag monitoring, so the two calls must stay paired.
                m_editor.DisableModifiedFlagMonitoring();
                // The keyframe is taken from the layer items by its stored index, and an item at
                // that slot that is not an AnimationKey is skipped.
                AnimationKey refreshObj = track.Layer.Layer.Items[m_keyFrameIndex] as AnimationKey;
                if (refreshObj != null)
                {
                    ((KeyFrameVM)refreshObj.Context).Position = position;
                    // The view model keeps the raw position, while the layer item's Start is that
                    // position divided by TimeLineEditor.MS_IN_US using long integer division, so
                    // any remainder is dropped.
                    refreshObj.Start = position / TimeLineEditor.MS_IN_US;
                }
                m_editor.EnableModifiedFlagMonitoring();
            }
        }
    }
}

/*
 * Deletes one keyframe from an animation track and brings it back on undo. The constructor stores
 * the track ID, the parent item ID, the keyframe position and the value of the keyframe collection
 * property. Execute finds the key at the stored position in the track's animation layer and
 * deletes it through its view model. Undo assigns the stored collection value back to the
 * keyframes property of the track's animation spec. Both steps rebuild the animation layers, and
 * both log an error when the track cannot be found.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which removes the passed keyframe form the timeline
    /// </summary>
    public class RemoveKeyframeCommand : AbstractCommand
    {
        private readonly Guid m_trackId;
        private readonly Guid m_itemId;
        private readonly TimeLineEditor m_editor;
        private readonly long m_position;
        private readonly object m_propertyValue;
        private readonly log4net.ILog _log = log4net.LogManager.GetLogger("Commands", "RemoveKeyframeCommand");

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="track">track which contains the keyframe</param>
        /// <param name="keyFrame">keyframe which shall be moved</param>
        /// <param name="editor">timeline editor</param>
        /// <param name="focus">delegate which handles focus</param>
        public RemoveKeyframeCommand(TimelineLayoutAnimationTrack track, KeyFrameVM keyFrame, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            m_editor = editor;
            m_trackId = track.ID;
            m_itemId = track.Parent.ID;
            m_position = keyFrame.Position;
            DesignTimeProperty property = keyFrame.CollectionProperty;
            // The collection value is taken before deletion, and undo assigns it back as a whole
            // instead of re-creating a single key.
            m_propertyValue = property.Value;
        }

        protected override void ExecuteCore()
        {
            TimelineLayoutAnimationTrack track = GetAnimationTrack();
            if (track != null)
            {
                // The key is looked up at the stored position divided by TimeLineEditor.MS_IN_US
                // with long integer division, the same scale MoveKeyframeCommand uses for Start.
                AnimationKey obj = ((AnimationLayer)track.Layer.Layer).GetKey(m_position / TimeLineEditor.MS_IN_US);
                // When no key exists at that time, nothing is deleted and nothing is logged.
                if (obj != null)
                {
                    m_editor.DisableModifiedFlagMonitoring();
                    ((KeyFrameVM)obj.Context).Delete();
                    // The layers are rebuilt inside the monitoring bracket so the view follows the
                    // deletion without setting the modified flag.
                    m_editor.UpdateAnimationLayers(track);
                    m_editor.EnableModifiedFlagMonitoring();
                }
            }
            else
            {
                _log.Error("Cannot remove keyframe. Track could not be identified.");
            }
        }

        protected override void UnExecuteCore()
        {
            TimelineLayoutAnimationTrack track = GetAnimationTrack();
            if (track != null)
            {
                m_editor.DisableModifiedFlagMonitoring();
                // Replacing the whole keyframes property value is how undo puts the deleted key
                // back.
                track.AnimationSpec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames).Value = m_propertyValue;

                m_editor.UpdateAnimationLayers(track);

                m_editor.EnableModifiedFlagMonitoring();
            }
            else
            {
                _log.Error("Cannot add keyframe. Track could not be identified.");
            }
        }

        /// <summary>
        /// Resolves the parent item by ID, then scans its AnimationTracks for the stored track ID.
        /// Returns null when either lookup fails, which callers log as an error.
        /// </summary>
        private TimelineLayoutAnimationTrack GetAnimationTrack()
        {
            TimelineLayoutItem parent = m_editor.FindTreeItemFromTimeline(m_itemId) as TimelineLayoutItem;
            TimelineLayoutAnimationTrack track = null;
            if (parent != null)
            {
                foreach (TimelineLayoutAnimationTrack t in parent.AnimationTracks)
                {
                    if (t.ID == m_trackId)
                    {
                        track = t;
                        break;
                    }
                }
            }
            return track;
        }
    }
}

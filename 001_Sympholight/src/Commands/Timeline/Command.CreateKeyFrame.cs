/*
 * Adds one keyframe at a fixed position to an animation track and removes it again on undo. The
 * track is looked up by its design-time content ID on every execute and undo, so the command holds
 * no reference to the track object. Both directions do nothing if the track or its layer can no
 * longer be found.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.View;

namespace Sympholight.Commands.Timeline
{
    public class CreateKeyframeCommand : AbstractCommand
    {
        private readonly RuntimeContent _runtimeContent;
        private readonly TimeLineEditor _editor;
        private readonly Guid _trackGuid;
        private readonly long _position;

        public CreateKeyframeCommand(long position, AnimationVM layer, RuntimeContent runtimeContent,
            TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _runtimeContent = runtimeContent;
            _editor = editor;
            _position = position;
            _trackGuid = layer.AnimationTrack.Content.ID;
        }

        protected override void ExecuteCore()
        {
            var track = _editor.FindTreeItemFromDesignTimeId(_trackGuid) as TimelineLayoutAnimationTrack;

            if (track?.Layer == null)
            {
                return;
            }

            _editor.DisableModifiedFlagMonitoring();

            var layer = (AnimationLayer) track.Layer.Layer;

            // The insertion goes through the view model of the layer's first key, so the layer
            // needs at least one key before this runs; the returned Index is where the new key
            // landed in layer.Items.
            var firstKeyFrame = (KeyFrameVM) ((AnimationKey) layer.Items[0]).Context;
            var index = firstKeyFrame.InsertKeyFrame(_runtimeContent, _position, layer).Index;

            var key = (AnimationKey) layer.Items[index];
            _editor.SetKeyFrameSelectionState(key.Context as KeyFrameVM);
            
            _editor.EnableModifiedFlagMonitoring();
        }

        protected override void UnExecuteCore()
        {
            var track = _editor.FindTreeItemFromDesignTimeId(_trackGuid) as TimelineLayoutAnimationTrack;

            if (track?.Layer == null)
            {
                return;
            }

            var layer = (AnimationLayer) track.Layer.Layer;
            // Execute passes _position unchanged to InsertKeyFrame, but the lookup here divides it
            // by TimeLineEditor.MS_IN_US first, so GetKey and InsertKeyFrame take the position in
            // different units.
            var key = layer?.GetKey(_position / TimeLineEditor.MS_IN_US);
            
            if (key != null)
            {
                _editor.DisableModifiedFlagMonitoring();

                ((KeyFrameVM) key.Context).Delete();
                _editor.UpdateAnimationLayers(track);

                _editor.EnableModifiedFlagMonitoring();
                
            }
        }
    }
}

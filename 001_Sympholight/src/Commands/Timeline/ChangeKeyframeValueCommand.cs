/*
 * Changes the value of one animation keyframe, and undo restores the original value. The keyframe
 * is addressed by the parent item's ID, the track's position among that item's animation tracks
 * and the keyframe index, all captured at construction. Each execute or undo resolves them again.
 * Consecutive changes to the same keyframe merge into one command.
 */
using System;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;

namespace Sympholight.Commands.Timeline
{
    public class ChangeKeyframeValueCommand<T> : AbstractCommand where T : IConvertible
    {
        readonly TimeLineEditor _editor;
        private readonly Guid _trackId;
        private readonly int _layerIndex;
        private readonly int _keyframeIndex;
        private readonly T _source;
        /// <summary>
        /// This field is not readonly because merging replaces it with the following command's
        /// target.
        /// </summary>
        private T _target;

        public ChangeKeyframeValueCommand(TimelineLayoutAnimationTrack track, int index, T source, T target, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = track.Editor;
            _trackId = track.Parent.ID;
            _layerIndex = ((TimelineLayoutItem)track.Parent).AnimationTracks.IndexOf(track);
            _keyframeIndex = index;
            _source = source;
            _target = target;
        }

        /// <summary>
        /// Merging keeps this command's source and takes the follower's target, so changing a value
        /// from 1 to 2 and then from 2 to 3 becomes a single step from 1 to 3.
        /// </summary>
        public override bool TryToMerge(ICommand followingCommand)
        {
            var followingChangeCommand = followingCommand as ChangeKeyframeValueCommand<T>;
            if (followingChangeCommand != null &&
                _trackId == followingChangeCommand._trackId &&
                _layerIndex == followingChangeCommand._layerIndex &&
                _keyframeIndex == followingChangeCommand._keyframeIndex)
            {
                _target = followingChangeCommand._target;
                return true;
            }

            return false;
        }

        protected override void ExecuteCore()
        {
            this.ExecuteImpl(_target);
        }

        protected override void UnExecuteCore()
        {
            this.ExecuteImpl(_source);
        }

        void ExecuteImpl(T val)
        {
            var model = _editor.FindTreeItemFromTimeline(_trackId) as TimelineLayoutItem;
            // Returns without change when the item is gone or has fewer tracks than the stored
            // index.
            if (model == null || model.AnimationTracks.Count <= _layerIndex) { return; }
            var modelModel = model.AnimationTracks[_layerIndex];
            if (modelModel == null) { return; }

            var keyframe = ((AnimationLayer)modelModel.Layer.Layer).Items[_keyframeIndex] as AnimationKey;
            if (keyframe == null) { return; }
            var context = (KeyFrameVM)keyframe.Context;
            // The typed value is set on the keyframe's view model first, and the numeric key value
            // is then taken from that view model's conversion to double.
            context.SetSource(val);
            keyframe.Value = context.ToDouble();
        }
    }
}

/*
 * Adds keyframe animations for one property of an animation parent as an undoable command. Execute
 * hands the property, the parent and its length in milliseconds to PropertyKeyframingCreator and
 * keeps the animation IDs it returns; undo clears the timeline selection, then detaches each
 * recorded animation from the parent's animations collection and removes it from the content.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Effects.Engine.Animation;
using Sympholight.Timeline.View;

namespace Sympholight.Commands.Content
{
    public class CreatePropertyAnimationCommand : AbstractCommand
    {
        private readonly DesignTimeContent _owner;
        private readonly Guid _guid;
        private readonly DesignTimeProperty _property;

        /// <summary>
        /// Animation IDs from the last execute; on redo the previous list is passed back into the
        /// creator and replaced by its result.
        /// </summary>
        private List<Guid> _animationIds = new List<Guid>();

        public CreatePropertyAnimationCommand(DesignTimeContentObject animationParent, DesignTimeProperty property, CommandManager.FocusDelegate focus) : base(focus)
        {
            _owner = animationParent.Owner;
            _guid = animationParent.ID;
            _property = property;
        }

        protected override void ExecuteCore()
        {
            var animationParent = _owner.Find(_guid);
            if (animationParent != null)
            {
                var durationMs = GetDurationMs(animationParent);
                var creator = new PropertyKeyframingCreator(_property, animationParent, durationMs);
                _animationIds = creator.CreatePropertyKeyframing(_animationIds);
            }
        }

        protected override void UnExecuteCore()
        {
            // The selection is cleared and announced before removal, so the timeline selection
            // holds none of the animations being deleted.
            TimelineSelection.Instance.Clear();
            TimelineSelection.Instance.RaiseSelectionChanged();

            var animationParent = _owner.Find(_guid);
            if (animationParent != null)
            {
                var allAnimations = (ObjectRefCollectionDesignTimeProperty)animationParent.GetProperty(PropertyAnimator.PropertyAnimations);

                foreach (var guid in _animationIds)
                {
                    var oneAnimation = _owner.Find(guid);
                    allAnimations.RemoveCollectionValue(oneAnimation);
                    _owner.Remove(oneAnimation);
                }
            }
        }

        protected override bool CoreCanExecute()
        {
            var animationParent = _owner.Find(_guid);
            return animationParent != null;
        }

        protected override bool CoreCanUnExecute()
        {
            var animationParent = _owner.Find(_guid);
            return animationParent != null;
        }

        /// <summary>
        /// Reads the length from the sequence-item property, falls back to the effect-layer
        /// property, and returns 0 when the parent has neither.
        /// </summary>
        private static long GetDurationMs(DesignTimeContentObject animationParent)
        {
            var property = animationParent.GetProperty(SequenceItem.PropertyLength);
            if (property == null)
            {
                property = animationParent.GetProperty(EffectLayer.PropertyLength);
                if (property == null)
                    return 0;
            }
            return property.Value;
        }
    }
}

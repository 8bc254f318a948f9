/*
 * Switches an animation's keyframe interpolation between step and linear and keeps the timeline
 * chart type matching it. Execute performs the conversion chosen at construction and undo performs
 * the other one. ExecuteCoreL converts to step and UnExecuteCoreL to linear; each looks the
 * animation up again by ID in its owning content and does nothing if it is missing.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.View;
using SympholightCore.ContentModel;
using System;

namespace Sympholight.Commands.Timeline
{
    public class ChangeInterpolationCommand : AbstractCommand
    {
        private readonly TimeLineEditor _editor;
        private readonly DesignTimeContent _designTimeContent;
        private readonly Guid _contentId;
        private readonly bool _to_step;

        public ChangeInterpolationCommand(DesignTimeContentObject animation, bool toStep, TimeLineEditor editor,
            CommandManager.FocusDelegate focus) : base(focus)
        {
            _editor = editor;
            // The owning content is captured so the animation can be found by ID later, without
            // holding on to the object itself.
            _designTimeContent = animation.Owner;
            _contentId = animation.ID;
            _to_step = toStep;
        }

        protected override void ExecuteCore()
        {
            if (_to_step)
            {
                ExecuteCoreL();
                return;
            }

            UnExecuteCoreL();
        }

        /// <summary>
        /// Undo swaps the roles: with _to_step false it converts back to step, and with _to_step
        /// true back to linear.
        /// </summary>
        protected override void UnExecuteCore()
        {
            if (!_to_step)
            {
                ExecuteCoreL();
                return;
            }

            UnExecuteCoreL();
        }

        private void ExecuteCoreL()
        {
            var animation = _designTimeContent.Find(_contentId);
            if (animation != null)
            {
                AnimationInterpolationConverter.ConvertToStep(animation);
                // The chart type is updated only when the editor shows a timeline animation track
                // for this content and that track has a layer; the content itself is converted
                // either way.
                if (_editor.FindTreeItemFromDesignTimeId(_contentId) is TimelineLayoutAnimationTrack animationModel)
                {
                    var track = animationModel.Layer?.Layer;
                    if (track != null)
                        ((AnimationLayer)track).ChartType = ChartTypes.Step;
                }
            }
        }

        private void UnExecuteCoreL()
        {
            var animation = _designTimeContent.Find(_contentId);
            if (animation != null)
            {
                AnimationInterpolationConverter.ConvertToLinear(animation);
                if (_editor.FindTreeItemFromDesignTimeId(_contentId) is TimelineLayoutAnimationTrack animationModel)
                {
                    var track = animationModel.Layer?.Layer;
                    if (track != null)
                        ((AnimationLayer)track).ChartType = ChartTypes.Linear;
                }
            }
        }
    }
}

/*
 * Undoable command that switches an animation's interpolation between step and linear. Each change
 * converts the content object's keys through AnimationInterpolationConverter. If the animation has
 * a layer in the timeline, the change also sets that layer's chart type to match. Execute applies
 * the mode chosen by _toStep and undo applies the other one, so undo restores the earlier state
 * only when the animation was in the opposite mode before.
 */
using System;
using RenbevelCore.ContentModel;
using Renbevel.Undo;
using Renbevel.Timeline.Control.Model;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
namespace Renbevel.Timeline.Control.Undo
{
	public class ChangeInterpolationCommand : AbstractCommand
	{
		#region Fields

		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _contentModel;
		/// <summary>
		/// The content object is found again by this ID on every call, so the command does nothing
		/// once the animation has left the content model.
		/// </summary>
		private readonly Guid _contentObjectIdentifier;
		private readonly Boolean _toStep;

		#endregion Fields

		#region Constructors

		public ChangeInterpolationCommand(DesignTimeContentObject animation, Boolean toStep, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_contentModel = animation.Owner;
			_contentObjectIdentifier = animation.ID;
			_toStep = toStep;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			if (_toStep)
			{
				SetInterpolationModeToStep();
			}
			else
			{
				SetInterpolationModeToLinear();
			}
		}

		protected override void UnExecuteCore()
		{
			if (!_toStep)
			{
				SetInterpolationModeToStep();
			}
			else
			{
				SetInterpolationModeToLinear();
			}
		}

		#endregion AbstractCommand members

		#region Methods

		private void SetInterpolationModeToStep()
		{
			var l = _contentModel.Find(_contentObjectIdentifier);
			if (l != null)
			{
				AnimationInterpolationConverter.ConvertToStep(l);
				TimelineLayoutAnimationTrack trackObject = _editor.GetAnimationLayoutObject(_contentObjectIdentifier) as TimelineLayoutAnimationTrack;

				if (trackObject != null && trackObject.Layer != null && trackObject.Layer.Layer != null)
				{
					// set chart type to step for the animation layer in the timeline
					((AnimationLayer)trackObject.Layer.Layer).ChartType = ChartTypes.Step;
				}
			}
		}

		private void SetInterpolationModeToLinear()
		{
			var l = _contentModel.Find(_contentObjectIdentifier);
			if (l != null)
			{
				AnimationInterpolationConverter.ConvertToLinear(l);
				TimelineLayoutAnimationTrack trackObject = _editor.GetAnimationLayoutObject(_contentObjectIdentifier) as TimelineLayoutAnimationTrack;

				// The content conversion above is the required step; this chart update is skipped
				// when the timeline has no animation track or layer for the object.
				if (trackObject != null && trackObject.Layer != null && trackObject.Layer.Layer != null)
				{
					// set chart type to spline for the animation layer in the timeline
					((AnimationLayer)trackObject.Layer.Layer).ChartType = ChartTypes.Spline;
				}
			}
		}

		#endregion Methods
	}
}

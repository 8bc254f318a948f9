/*
 * Undoable command that adds a keyframe at a sample position on an animation layer. Execute
 * inserts the key through the view model of the layer's first key, recrops the animation and
 * registers the new key with the editor. Undo finds the key at the same position, deletes it and
 * recrops. The layer is found by its effect ID on every call, and nothing happens if the track or
 * its layer is missing.
 */
using System;
using RenbevelCore.ContentModel;
using Renbevel.Timeline.Control.Model;
using Renbevel.Timeline.Control.TimelineVM;
using Renbevel.Undo;

namespace Renbevel.Timeline.Control.Undo
{
	public class CreateKeyframeCommand : AbstractCommand
	{
		#region Fields

		private readonly RuntimeContent _runtimeContent;
		private readonly TimeLineEditor _editor;
		private readonly Guid _animationLayerIdentifier;
		private readonly Int64 _keyPosition;

		#endregion Fields

		#region Constructors

		public CreateKeyframeCommand(Int64 position, AnimationVM layer, RuntimeContent runtimeContent, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_runtimeContent = runtimeContent;
			_editor = editor;
			_keyPosition = position;
			_animationLayerIdentifier = layer.Effect.ID;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			// find the animation layer that represents this keyframe in the content model
			var animLayer = _editor.GetAnimationLayoutObject(_animationLayerIdentifier) as TimelineLayoutAnimationTrack;

			if (null != animLayer)
			{
				if (null != animLayer.Layer)
				{
					_editor.SelectionUpdateProcessing();
					AnimationLayer l = (AnimationLayer)animLayer.Layer.Layer;

					// retrieve the keyframe tht was created
					var idx = ((KeyFrameVM)((AnimationKey)l.Items[0]).Context).InsertKeyFrame(_runtimeContent, _keyPosition, l).Index;
					ReCropClass.ReCrop(l.Context as AnimationVM);
					var key = (AnimationKey)l.Items[idx];
					_editor.AddLayoutObject(key.Context as KeyFrameVM);
					_editor.NotifyUpdateEnd();
				}
			}
		}

		protected override void UnExecuteCore()
		{
			var animLayer = _editor.GetAnimationLayoutObject(_animationLayerIdentifier) as TimelineLayoutAnimationTrack;

			if (null != animLayer)
			{
				if (null != animLayer.Layer)
				{
					var l = animLayer.Layer.Layer as AnimationLayer;
					// The stored position is divided by AnimationKey.ValueChangeStepsInSatmples to
					// get the unit that GetKey looks up.
					var item = l?.GetKey(_keyPosition / AnimationKey.ValueChangeStepsInSatmples);
					if (item != null)
					{
						_editor.SelectionUpdateProcessing();
						((KeyFrameVM)item.Context).Delete();
						ReCropClass.ReCrop(animLayer.Layer);
						_editor.NotifyUpdateEnd();
					}
				}
			}
		}

		#endregion AbstractCommand members
	}
}

/*
 * Changes the length of a fade configuration as an undoable step, with the first length read at
 * construction and later resizes of the same fade merged in. PositionScalingItems writes the
 * length and then looks up the parent layout item by ID. It refreshes whichever of that item's
 * fade-in or fade-out view models holds this fade configuration.
 */
using System;
using System.Diagnostics;
using Sympholight.Timeline.Control.Model;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Sequencer.ContentModel;
using ICommand = Sympholight.Undo.ICommand;

namespace Sympholight.Timeline.Control.Undo
{
	public class ResizeFadingCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _designTimeContent;
		private readonly Guid _parentItem;
		private readonly Guid _fadeConfigId;
		private readonly long _originalSize;
		private long _targetSize;

		public ResizeFadingCommand(DesignTimeContentObject fadeConfig, long size, Guid parentID, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_designTimeContent = fadeConfig.Owner;
			_fadeConfigId = fadeConfig.ID;
			_parentItem = parentID;
			_originalSize = fadeConfig.GetPropertyValue(FadeConfiguration.PropertyLength);
			_targetSize = size;
		}

		public override bool TryToMerge(ICommand followingCommand)
		{
			var c = followingCommand as ResizeFadingCommand;
			if (c != null && _fadeConfigId == c._fadeConfigId)
			{
				_targetSize = c._targetSize;
				return true;
			}
			return false;
		}

		protected override void ExecuteCore()
		{
			PositionScalingItems(_targetSize);
		}

		protected override void UnExecuteCore()
		{
			PositionScalingItems(_originalSize);
		}

		private void PositionScalingItems( long position)
		{
			// Each run writes the length it applies to the trace output.
			Trace.WriteLine("PositionScalingItems: " + position);
			var fadeContent = _designTimeContent.Find(_fadeConfigId);
			if (fadeContent == null)
				return;
			_editor.SuspendUpdateTimelineItem();
			fadeContent.SetPropertyValue(FadeConfiguration.PropertyLength, position);
			// The content is updated even when the parent layout item or its timeline item cannot
			// be found; in that case only the view refresh is skipped.
			var l = _editor.FindTimelineLayoutModelObject(_parentItem) as TimelineLayoutItem;
			if (l?.TimelineItem != null)
			{
				var configVM = l.TimelineItem.FadeInVM;
				// The fade-in view model is checked first. The fade-out one is checked only when
				// the fade-in is missing or belongs to another fade.
				if (configVM != null && configVM.FadeConfig.ID == _fadeConfigId)
				{
					configVM.ResetPositionFromLayout();
				}
				else
				{
					configVM = l.TimelineItem.FadeOutVM;
					if (configVM != null && configVM.FadeConfig.ID == _fadeConfigId)
					{
						configVM.ResetPositionFromLayout();
					}
				}
			}
			_editor.ResumeUpdateTimelineItem();
		}
	}
}

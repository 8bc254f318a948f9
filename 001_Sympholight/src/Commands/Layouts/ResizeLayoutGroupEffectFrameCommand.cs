/*
 * Recomputes a layout group's effect frame position and size from its rotation, with undo. The
 * layout and group are looked up by id on each execute and undo. ExecuteCore saves position, size
 * and rotation, then writes values from the group's CalculateRotatedEffectFrame, using the 2D or
 * 3D form according to the layout's Dimensions. UnExecuteCore writes all nine saved components
 * back.
 */
using System;

using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Commands.Layouts
{
	/// <summary>
	/// Command for resizing layout group's effect frame.
	/// </summary>
	public class ResizeLayoutGroupEffectFrameCommand
		: AbstractCommand
	{
		public ResizeLayoutGroupEffectFrameCommand(Guid layoutId, Guid layoutGroupId, LayoutModel layoutModel, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.layoutId = layoutId;
			this.layoutGroupId = layoutGroupId;
			this.layoutModel = layoutModel;
			this.focus = focus;
		}



		protected override void ExecuteCore()
		{
			var _layout = this.layoutModel.GetLayout(layoutId);
			var _layoutGroup = _layout.GetGroupByGuid(layoutGroupId);
			_oldEffectFramePosition = new Vector3D(_layoutGroup.EffectFramePosX, _layoutGroup.EffectFramePosY, _layoutGroup.EffectFramePosZ);
			_oldEffectFrameSize = new Vector3D(_layoutGroup.EffectFrameSizeX, _layoutGroup.EffectFrameSizeY, _layoutGroup.EffectFrameSizeZ);
			_oldEffectFrameRotation = new Vector3D(_layoutGroup.EffectFrameRotX, _layoutGroup.EffectFrameRotY, _layoutGroup.EffectFrameRotZ);

			// Dimensions is an int, so the enum values are cast for the comparison; a layout that
			// is neither 2D nor 3D keeps its frame, though the snapshot is still taken.
			if (_layout.Dimensions == (int)LayoutDimensions.Layout2D)
			{
				// The 2D form takes only the Z rotation as input and writes back only X and Y,
				// leaving the Z position and size untouched.
				var _currentRotationValue = _oldEffectFrameRotation.Z;

				Vector2D _newRotatedHalfPosition; Vector2D _newRotatedHalfSize;

				_layoutGroup.CalculateRotatedEffectFrame(out _newRotatedHalfPosition, _currentRotationValue, out _newRotatedHalfSize);

				_layoutGroup.EffectFramePosX = _newRotatedHalfPosition.X;
				_layoutGroup.EffectFramePosY = _newRotatedHalfPosition.Y;
				_layoutGroup.EffectFrameSizeX = _newRotatedHalfSize.X;
				_layoutGroup.EffectFrameSizeY = _newRotatedHalfSize.Y;
			}
			else if (_layout.Dimensions == (int)LayoutDimensions.Layout3D)
			{
				Vector3D _newRotatedHalfPosition; Vector3D _newRotatedHalfSize;

				// The 3D form passes no rotation and writes all three axes of position and size.
				_layoutGroup.CalculateRotatedEffectFrame(out _newRotatedHalfPosition, out _newRotatedHalfSize);

				_layoutGroup.EffectFramePosX = _newRotatedHalfPosition.X;
				_layoutGroup.EffectFramePosY = _newRotatedHalfPosition.Y;
				_layoutGroup.EffectFramePosZ = _newRotatedHalfPosition.Z;
				_layoutGroup.EffectFrameSizeX = _newRotatedHalfSize.X;
				_layoutGroup.EffectFrameSizeY = _newRotatedHalfSize.Y;
				_layoutGroup.EffectFrameSizeZ = _newRotatedHalfSize.Z;
			}
		}



		protected override void UnExecuteCore()
		{
			var _layoutGroup = this.layoutModel.GetLayout(layoutId).GetGroupByGuid(layoutGroupId);

			_layoutGroup.EffectFramePosX = _oldEffectFramePosition.X;
			_layoutGroup.EffectFramePosY = _oldEffectFramePosition.Y;
			_layoutGroup.EffectFramePosZ = _oldEffectFramePosition.Z;
			_layoutGroup.EffectFrameSizeX = _oldEffectFrameSize.X;
			_layoutGroup.EffectFrameSizeY = _oldEffectFrameSize.Y;
			_layoutGroup.EffectFrameSizeZ = _oldEffectFrameSize.Z;
			// ExecuteCore never changes rotation, so writing it back restores the value it had at
			// execute time.
			_layoutGroup.EffectFrameRotX = _oldEffectFrameRotation.X;
			_layoutGroup.EffectFrameRotY = _oldEffectFrameRotation.Y;
			_layoutGroup.EffectFrameRotZ = _oldEffectFrameRotation.Z;
		}



		readonly Guid layoutId;
		readonly Guid layoutGroupId;
		readonly LayoutModel layoutModel;
		readonly CommandManager.FocusDelegate focus;

		/// <summary>
		/// These snapshots are retaken on each execute and read only by undo.
		/// </summary>
		Vector3D _oldEffectFramePosition;
		Vector3D _oldEffectFrameSize;
		Vector3D _oldEffectFrameRotation;
	}
}

/*
 * Undoable command that changes chosen properties of one group in a layout: its name, visibility,
 * lock state, the auto-size flag, and the effect frame's position, size and rotation. Each setting
 * is optional, and a null argument leaves that property as it is. ExecuteCore takes a snapshot of
 * all these properties before it applies the given ones. UnExecuteCore writes every snapshot value
 * back, so undo also resets properties this command did not touch. Both look up the layout and
 * group by id each time and do nothing when the group is missing.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Commands.Layouts
{
    /// <summary>
    /// ModifyLayoutGroupPropertyCommand
    /// </summary>
    public class ModifyLayoutGroupPropertyCommand : AbstractCommand
    {
        /// <summary>
        /// The layout and group are stored by id, so each run finds the current group object
        /// instead of keeping a reference to it.
        /// </summary>
        private readonly Guid _layoutId;
        private readonly Guid _layoutGroupId;
        private readonly LayoutModel _layoutModel;
        private readonly CommandManager.FocusDelegate _focus;
        /// <summary>
        /// Null means "leave unchanged". A value is applied to all three axes at once, so one axis
        /// cannot be set alone.
        /// </summary>
        private readonly Nullable<Vector3D> _position;
        private readonly Nullable<Vector3D> _size;
        private readonly Nullable<Vector3D> _rotation;
        private readonly string _name;
        private readonly Nullable<bool> _isVisible;
        private readonly Nullable<bool> _isLocked;
        private readonly Nullable<bool> _isAutoSize;

        /// <summary>
        /// Filled by ExecuteCore just before the changes are made, and read back by UnExecuteCore.
        /// </summary>
        private string _savedName;
        private bool _savedIsVisible;
        private bool _savedIsLocked;
        private bool _savedIsAutoSize;
        private Vector3D _savedPosition;
        private Vector3D _savedSize;
        private Vector3D _savedRotation;

        /// <summary>
        /// Only stores the arguments; the group is not read until the command is executed.
        /// </summary>
        public ModifyLayoutGroupPropertyCommand(Guid layoutId, Guid layoutGroupId, LayoutModel layoutModel, Vector3D? position, Vector3D? size, Vector3D? rotation, string name, bool? isVisible, bool? isLocked, bool? isAutoSize, CommandManager.FocusDelegate focus) : base(focus)
        {
            _focus = focus;
            _layoutId = layoutId;
            _layoutGroupId = layoutGroupId;
            _layoutModel = layoutModel;
            _name = name;
            _position = position;
            _size = size;
            _rotation = rotation;
            _isVisible = isVisible;
            _isLocked = isLocked;
            _isAutoSize = isAutoSize;
        }

        /// <summary>
        /// Redo calls this again, so the snapshot is taken fresh on each run.
        /// </summary>
        protected override void ExecuteCore()
        {
            var layoutGroup = _layoutModel.GetLayout(_layoutId).GetGroupByGuid(_layoutGroupId);
            if (layoutGroup == null)
                return;

            // The frame's separate X/Y/Z fields are packed into vectors; for example, position
            // fields 1, 2, 3 become Vector3D(1, 2, 3).
            _savedPosition = new Vector3D(layoutGroup.EffectFramePosX, layoutGroup.EffectFramePosY, layoutGroup.EffectFramePosZ);
            _savedSize = new Vector3D(layoutGroup.EffectFrameSizeX, layoutGroup.EffectFrameSizeY, layoutGroup.EffectFrameSizeZ);
            _savedRotation = new Vector3D(layoutGroup.EffectFrameRotX, layoutGroup.EffectFrameRotY, layoutGroup.EffectFrameRotZ);
            _savedName = layoutGroup.Name;
            _savedIsVisible = layoutGroup.IsVisible;
            _savedIsLocked = layoutGroup.IsLocked;
            _savedIsAutoSize = layoutGroup.IsEffectFrameAutoSize;

            // Only null is skipped, so an empty string is applied as the new name.
            if (_name != null)
                layoutGroup.Name = _name;

            // 各値が未入力の場合は何もしない
            if (_isVisible.HasValue)
                layoutGroup.IsVisible = _isVisible.Value;

            if (_isLocked.HasValue)
                layoutGroup.IsLocked = _isLocked.Value;

            // 各値が未入力の場合は何もしない
            if (_position.HasValue == true)
            {
                // Each component comes from the matching vector axis; Vector3D(4, 0, 2) sets PosX
                // to 4, PosY to 0 and PosZ to 2.
                layoutGroup.EffectFramePosX = _position.Value.X;
                layoutGroup.EffectFramePosY = _position.Value.Y;
                layoutGroup.EffectFramePosZ = _position.Value.Z;
            }

            // 各値が未入力の場合は何もしない
            if (_size.HasValue == true)
            {
                layoutGroup.EffectFrameSizeX = _size.Value.X;
                layoutGroup.EffectFrameSizeY = _size.Value.Y;
                layoutGroup.EffectFrameSizeZ = _size.Value.Z;
            }

            // 各値が未入力の場合は何もしない
            if (_rotation.HasValue == true)
            {
                layoutGroup.EffectFrameRotX = _rotation.Value.X;
                layoutGroup.EffectFrameRotY = _rotation.Value.Y;
                layoutGroup.EffectFrameRotZ = _rotation.Value.Z;
            }

            // The auto-size flag is applied after position, size and rotation.
            if (_isAutoSize.HasValue == true)
                layoutGroup.IsEffectFrameAutoSize = _isAutoSize.Value;
        }

        /// <summary>
        /// Restores every saved property, not only those that ExecuteCore changed.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var layoutGroup = _layoutModel.GetLayout(_layoutId).GetGroupByGuid(_layoutGroupId);
            if (layoutGroup != null)
            {
                // Each field is written back one at a time, in the same order the snapshot was
                // taken.
                layoutGroup.Name = _savedName;
                layoutGroup.IsVisible = _savedIsVisible;
                layoutGroup.IsLocked = _savedIsLocked;
                layoutGroup.IsEffectFrameAutoSize = _savedIsAutoSize;
                layoutGroup.EffectFramePosX = _savedPosition.X;
                layoutGroup.EffectFramePosY = _savedPosition.Y;
                layoutGroup.EffectFramePosZ = _savedPosition.Z;
                layoutGroup.EffectFrameSizeX = _savedSize.X;
                layoutGroup.EffectFrameSizeY = _savedSize.Y;
                layoutGroup.EffectFrameSizeZ = _savedSize.Z;
                layoutGroup.EffectFrameRotX = _savedRotation.X;
                layoutGroup.EffectFrameRotY = _savedRotation.Y;
                layoutGroup.EffectFrameRotZ = _savedRotation.Z;

            }
        }
    }
}

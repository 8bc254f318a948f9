/*
 * Turns a resize-handle drag on one or more layout elements into a
 * ResizeAndMoveLayoutElementsCommand. UpdatePosition sends several indices to the base class's
 * UpdatePositionMulti and exactly one to UpdatePositionSingle here. That method builds the
 * element's rotation, scale and translation in editor units by dividing stored values by 1000. It
 * lets the base helper work out the old and new positions and records a command carrying both.
 */
namespace Sympholight.Wave3D.Updater
{
    using System;
    using Commands.Layouts;
    using WaveEngine.Common.Math;

    public class ResizeHandleUpdater : ResizeHandleUpdaterBase
    {
        public ResizeHandleUpdater(Torverex.Devices.Arrangement.Layout layout, Commands.ICommandManager commandManager, ISelectionManager selectionManager, Vector3 stickyVector, params Guid[] guids) : base(layout, commandManager, selectionManager, stickyVector, guids)
        {
        }

        /// <summary>
        /// Update Transformation Translation
        /// </summary>
        /// <param name="newPosition">new position</param>
        public override void UpdatePosition(Vector3 newPosition)
        {
            var indices = Indices;

            // With null or empty Indices there is no element to resize, so no command is recorded.
            if (indices == null) return;
            if (indices.Length == 0) return;

            if (indices.Length > 1)
                UpdatePositionMulti(newPosition, indices, A.OF.IQ(21530) != 0);
            else
                UpdatePositionSingle(newPosition, indices);
        }

        public void UpdatePositionSingle(Vector3 paramPosition, int[] indices)
        {
            var layoutElement = _layout.Elements[indices[0]];

            // Yaw takes RotY and pitch takes RotX, each negated, the reverse of the X-then-Y order
            // used for effect frames.
            var rotVector = Quaternion.CreateFromYawPitchRoll((float)-layoutElement.RotY, (float)-layoutElement.RotX, (float)-layoutElement.RotZ);

            var uiScale = new Vector3((float)layoutElement.Width, (float)layoutElement.Height,
                                            (float)layoutElement.Depth) / 1000F;

            Vector3 uiStickyVector = uiScale;
            uiStickyVector.Normalize();

            // When Dimensions matches A.OF.IQ(21542), Z comes from A.OF.iqd(21546) instead of
            // PosZ, and that value is also divided by 1000 on the next line. For example, a PosX
            // of 2000 becomes 2.0.
            var fpZ = layoutElement.Layout.Dimensions == A.OF.IQ(21542) ? A.OF.iqd(21546) : (float)layoutElement.PosZ;
            var uiTranslation = new Vector3((float)layoutElement.PosX, (float)layoutElement.PosY, fpZ) / 1000F;

            if (!UpdatePositionSingle(paramPosition, uiTranslation, uiScale, rotVector, out var oldPos, out var newPos))
                return;

            // The command receives the same indices array, so it targets exactly the element read
            // above.
            var command = new ResizeAndMoveLayoutElementsCommand(_layout, indices, newPos.X, newPos.Y, newPos.Z, oldPos.X, oldPos.Y, oldPos.Z, A.RibbonTabSwitcher.FocusSetup);
            _commandManager.RecordCommand(command);
        }
    }
}

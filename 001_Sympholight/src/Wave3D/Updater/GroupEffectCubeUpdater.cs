/*
 * Turns move and rotate gestures on a layout group's effect frame into recorded
 * ModifyLayoutGroupPropertyCommand instances. Each update method compares the incoming value with
 * the group's stored EffectFrame values. It returns early when both X and Y differ by less than a
 * threshold, so small movements record nothing, and a change in Z alone is ignored. Position is
 * multiplied by 1000 for both the comparison and the command, while rotation is passed through
 * unscaled.
 */
namespace Sympholight.Wave3D.Updater
{
    using System;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework;

    public class GroupEffectCubeUpdater : SystemModelUpdater
    {
        /// <summary>
        /// The RequiredComponent attribute makes the engine fill this from the owning entity's
        /// Transform3D; the methods here never read it.
        /// </summary>
        [RequiredComponent]
        public Transform3D Transform;

        private Torverex.Devices.Arrangement.LayoutGroup layoutGroup;

        public GroupEffectCubeUpdater(Torverex.Devices.Arrangement.Layout layout, Interfaces.Wave3D.Config.IWaveCanvasConfiguration configuration, Torverex.Devices.Arrangement.LayoutGroup layoutGroup)
            : base(layout, configuration.Editors.CommandManager, configuration.Editors.SelectionManager)
        {
            // The group is supplied at construction, so updates take effect at once, unlike in the
            // resize-handle updater.
            this.layoutGroup = layoutGroup;
        }

        /// <summary>
        /// Update Transformation Translation
        /// </summary>
        /// <param name="newPosition">new position</param>
        public override void UpdatePosition(Vector3 newPosition)
        {
            if (LayoutGroup == null) return;

            // Auto-sized frames ignore position drags entirely; rotation has no such check.
            if (LayoutGroup.IsEffectFrameAutoSize) return;

            var oldPos = new Torverex.Scripting.Compatibility.Vector3D(LayoutGroup.EffectFramePosX, LayoutGroup.EffectFramePosY, LayoutGroup.EffectFramePosZ);

            // Example: a stored X of 1500 and a new X of 1.5 give 1500 - 1500 = 0, which is below
            // the threshold; if Y is also close, nothing is recorded.
            if (Math.Abs(oldPos.X - newPosition.X * 1000F) < A.OF.iqe(21466) && Math.Abs(oldPos.Y - newPosition.Y * 1000F) < A.OF.iqe(21474))
            {
                return;
            }

            //
            // We need to scale this as the editor operates on meters rather than millimeters (FB3739).
            //
            newPosition *= 1000F;

            // The scaled position fills the first vector slot, and every other slot is null.
            var command = new Commands.Layouts.ModifyLayoutGroupPropertyCommand(LayoutGroup.Layout.ID, LayoutGroup.ID, LayoutGroup.Layout.Model, new Torverex.Scripting.Compatibility.Vector3D(newPosition.X, newPosition.Y, newPosition.Z), null, null, null, null, null, null, null);
            _commandManager.RecordCommand(command);
        }

        /// <summary>
        /// Update Transformation Rotation
        /// </summary>
        /// <param name="newRotation">new rotation</param>
        public override void UpdateRotation(Vector3 newRotation)
        {
            if (LayoutGroup == null) return;

            var oldRot = new Torverex.Scripting.Compatibility.Vector3D(LayoutGroup.EffectFrameRotX, LayoutGroup.EffectFrameRotY, LayoutGroup.EffectFrameRotZ);

            // Rotation is compared without scaling, and again only X and Y decide whether a
            // command is recorded.
            if (Math.Abs(oldRot.X - newRotation.X) < A.OF.iqe(21486) && Math.Abs(oldRot.Y - newRotation.Y) < A.OF.iqe(21494))
            {
                return;
            }

            // The rotation fills the third vector slot, leaving position and the other slots null.
            var command = new Commands.Layouts.ModifyLayoutGroupPropertyCommand(LayoutGroup.Layout.ID, LayoutGroup.ID, LayoutGroup.Layout.Model, null, null, new Torverex.Scripting.Compatibility.Vector3D(newRotation.X, newRotation.Y, newRotation.Z), null, null, null, null, null);
            _commandManager.RecordCommand(command);
        }

        public Torverex.Devices.Arrangement.LayoutGroup LayoutGroup { get => layoutGroup; set => layoutGroup = value; }
    }
}

/*
 * Turns a drag on a layout group's effect-frame resize handle into a recorded group change.
 * UpdatePosition reads the frame's stored size, position and rotation and divides size and
 * position by 1000 to get editor units, so a stored size of 2500 becomes 2.5. It passes these to
 * the base class's UpdatePositionSingle, which yields the new scale and translation. Only when
 * that call succeeds is a ModifyLayoutGroupPropertyCommand built and recorded.
 */
namespace Sympholight.Wave3D.Updater
{
    using WaveEngine.Common.Math;

    public class GroupEffectCubeResizeHandleUpdater : ResizeHandleUpdaterBase
    {
        private Torverex.Devices.Arrangement.LayoutGroup layoutGroup;

        public GroupEffectCubeResizeHandleUpdater(Torverex.Devices.Arrangement.Layout layout, Interfaces.Wave3D.Config.IWaveCanvasConfiguration configuration, Vector3 stickyVector)
            : base(layout, configuration.Editors.CommandManager, configuration.Editors.SelectionManager, stickyVector)
        {
        }

        public override void UpdatePosition(Vector3 newPosition)
        {
            // The constructor leaves LayoutGroup null, so drags do nothing until the property has
            // been assigned.
            if (LayoutGroup == null) return;

            Vector3 scaleVector; Vector3 translationVector; Quaternion rotationVector;
            // The two branches differ only in Z and in the X/Y rotation. This branch divides Z by
            // 1000 and takes yaw and pitch from fixed values. The other divides Z by an A.OF.iqd
            // value and uses the stored X and Y rotations, negated.
            if (_layout.Dimensions == A.OF.IQ(21398))
            {
                scaleVector = new Vector3((float)LayoutGroup.EffectFrameSizeX / 1000F, (float)LayoutGroup.EffectFrameSizeY / 1000F, (float)LayoutGroup.EffectFrameSizeZ / 1000F);
                translationVector = new Vector3((float)LayoutGroup.EffectFramePosX / 1000F, (float)LayoutGroup.EffectFramePosY / 1000F, (float)LayoutGroup.EffectFramePosZ / 1000F);
                rotationVector = Quaternion.CreateFromYawPitchRoll(A.OF.iqd(21426), A.OF.iqd(21430), (float)-LayoutGroup.EffectFrameRotZ);
            }
            else
            {
                scaleVector = new Vector3((float)LayoutGroup.EffectFrameSizeX / 1000F, (float)LayoutGroup.EffectFrameSizeY / 1000F, (float)LayoutGroup.EffectFrameSizeZ / A.OF.iqd(21442));
                translationVector = new Vector3((float)LayoutGroup.EffectFramePosX / 1000F, (float)LayoutGroup.EffectFramePosY / 1000F, (float)LayoutGroup.EffectFramePosZ / A.OF.iqd(21454));
                rotationVector = Quaternion.CreateFromYawPitchRoll(-(float)LayoutGroup.EffectFrameRotX, -(float)LayoutGroup.EffectFrameRotY, (float)-LayoutGroup.EffectFrameRotZ);
            }

            // When the base helper returns false, the method stops without recording a command.
            if (!UpdatePositionSingle(newPosition, translationVector, scaleVector, rotationVector, out var uiScale, out var uiTranslation))
                return;

            // uiScale fills the first vector slot and uiTranslation the second, copied component
            // by component into Vector3D values; the other slots are null.
            var command = new Commands.Layouts.ModifyLayoutGroupPropertyCommand(
                LayoutGroup.Layout.ID, LayoutGroup.ID, LayoutGroup.Layout.Model,
                new Torverex.Scripting.Compatibility.Vector3D(uiScale.X, uiScale.Y, uiScale.Z), new Torverex.Scripting.Compatibility.Vector3D(uiTranslation.X, uiTranslation.Y, uiTranslation.Z),
                null, null, null, null, null, null);
            _commandManager.RecordCommand(command);
        }

        public Torverex.Devices.Arrangement.LayoutGroup LayoutGroup { get => layoutGroup; set => layoutGroup = value; }
    }
}

/*
 * Turns a drag on an effect cube's resize handle into one recorded resize-and-move command on its
 * sequence item. UpdatePosition reads the item's stored position, size and rotation and scales
 * them to scene units: it halves 2D values and quarters 3D values. It passes these to
 * UpdatePositionSingle, which computes the new size and centre. It then records a 2D or 3D command
 * according to the layout's dimension count.
 */
using Torverex.Base.Data.Arrangement;
using Torverex.Content.Model;
using Sympholight.Commands.Timeline;
using Sympholight.Interfaces.Wave3D.Config;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Updater
{
    public class EffectCubeResizeHandleUpdater : ResizeHandleUpdaterBase
    {
        private readonly IWaveCanvasConfiguration _configuration;
        /// <summary>
        /// Must be set before UpdatePosition runs, because every call reads its properties.
        /// </summary>
        public DesignTimeContentObject SequenceItem { get; set; }

        public override void UpdatePosition(Vector3 newPosition)
        {
            Vector3 initialSize;
            Vector3 initialPosition;
            Quaternion initialRotation;

            // Any dimension count other than 2 reads the 3D properties, but the switch below
            // records a command only for 2 or 3.
            if(Layout.Dimensions == 2)
            {
                var posProp = SequenceItem.GetProperty(ChannelGroupEffect2DSequenceItem.PropertyPosition);
                var sizeProp = SequenceItem.GetProperty(ChannelGroupEffect2DSequenceItem.PropertySize);
                var angleProp = SequenceItem.GetProperty(ChannelGroupEffect2DSequenceItem.PropertyAngle);
                // A missing position or size ends the update without recording anything.
                if (posProp == null || sizeProp == null) return;

                var posV = posProp.Value;
                var sizeV = sizeProp.Value;

                // For example, a stored size of 4 by 2 becomes 2 by 1 in scene units, with a fixed
                // depth of 0.5.
                initialSize = new Vector3((float)sizeV.X / 2, (float)sizeV.Y / 2, 0.5f);
                initialPosition = new Vector3((float)posV.X / 2, (float)posV.Y / 2, 0);
                // The stored angle becomes a roll about Z with its sign flipped.
                initialRotation = Quaternion.CreateFromYawPitchRoll(0,0,(float)(-angleProp.Value));
            }
            else
            {
                var posProp = SequenceItem.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyPosition);
                var sizeProp = SequenceItem.GetProperty(ChannelGroupEffect3DSequenceItem.PropertySize);
                var panProp = SequenceItem.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyPan);
                var rollProp = SequenceItem.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyRoll);
                var tiltProp = SequenceItem.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyTilt);
                if (posProp == null || sizeProp == null) return;

                var posV = posProp.Value;
                var sizeV = sizeProp.Value;

                // 3D stored values are four times the scene units, so a size of (8, 4, 4) becomes
                // (2, 1, 1).
                initialSize = new Vector3((float)sizeV.X / 4, (float)sizeV.Y / 4, (float)sizeV.Z / 4);
                initialPosition = new Vector3((float)posV.X / 4, (float)posV.Y / 4, (float)posV.Z / 4);
                // Tilt, roll and pan go negated into the yaw, pitch and roll arguments, in that
                // order.
                initialRotation = Quaternion.CreateFromYawPitchRoll((float)(-tiltProp.Value), (float)(-rollProp.Value), (float)(-panProp.Value));
            }

            Vector3 newSize;
            Vector3 newPositionAfterResizing;

            // When UpdatePositionSingle returns false, no command is recorded.
            if (!UpdatePositionSingle(newPosition, initialPosition, initialSize, initialRotation, out newSize, out newPositionAfterResizing)) return;

            switch (Layout.Dimensions)
            {
                case 2:
                    // UpdatePositionSingle already doubles its results, which undoes the halving
                    // of the 2D values; the quartered 3D values are doubled once more below.
                    var command2D = new ResizeAndMoveSequenceItemCommand2D(SequenceItem,
                        new Vector2D(newSize.X, newSize.Y),
                        new Vector2D(newPositionAfterResizing.X, newPositionAfterResizing.Y),
                        _configuration.Editors.TimeLineEditor);
                    CommandManager.RecordCommand(command2D);
                    break;
                case 3:
                    // For example, a scene size of (2, 1, 1) comes back from UpdatePositionSingle
                    // as (4, 2, 2) and is stored as (8, 4, 4), which matches the quartering above.
                    var command3D = new ResizeAndMoveSequenceItemCommand3D(SequenceItem,
                        new Vector3D(newSize.X * 2, newSize.Y * 2, newSize.Z * 2),
                        new Vector3D(newPositionAfterResizing.X * 2, newPositionAfterResizing.Y * 2, newPositionAfterResizing.Z * 2),
                        _configuration.Editors.TimeLineEditor);
                    CommandManager.RecordCommand(command3D);
                    break;
            }
        }
    }
}

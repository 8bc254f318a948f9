/*
 * Turns moves and rotations of an effect cube in the 3D scene into recorded move and rotate
 * commands on its sequence item. UpdatePosition scales the scene position to stored units
 * according to the item's content class. It records a move only when the position actually
 * changed. UpdateRotation instead chooses a 2D or 3D rotate command by the layout's dimension
 * count.
 */
using Sympholight.Commands.Timeline;
using Sympholight.Timeline.Control;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework;
using Torverex.Content.Model;
using Torverex.Base.Data.Arrangement;

namespace Sympholight.Wave3D.Updater
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
    public class EffectCubeUpdater: SystemModelUpdater
    {
        private readonly TimeLineEditor _timeLineEditor;

        /// <summary>
        /// The engine's RequiredComponent attribute fills this field with the entity's Transform3D.
        /// </summary>
        [RequiredComponent]
        public Transform3D Transform;
        public DesignTimeContentObject SequenceItem { get; set; }

        /// <inheritdoc />
        public override void UpdatePosition(Vector3 newPosition)
        {
            // Converts the scene position to 3D stored units; a scene X of 1.5 becomes 6.
            newPosition *= 4;


            // An item that is neither a 2D nor a 3D effect item is ignored.
            if (SequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                // 2D stored values are twice the scene units.
                newPosition /= 2;
                // After the multiply by four and the divide by two, a scene X of 1.5 is stored as
                // 3.
                var oldPosition = SequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition);
                // The item moved only if some axis differs exactly; otherwise nothing is recorded,
                // so undo history gets no empty moves.
                if ((oldPosition.X - newPosition.X).Equals(0.0))
                    if ((oldPosition.Y - newPosition.Y).Equals(0.0))
                        return;
                var moveCommand = new MoveSequenceItemCommand2D(SequenceItem,
                    new Vector2D(newPosition.X,
                        newPosition.Y), _timeLineEditor);
                CommandManager.RecordCommand(moveCommand);
            }
            else if (SequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                // 3D items keep the factor of four, and the check also compares Z.
                var oldPosition = SequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition);
                if ((oldPosition.X - newPosition.X).Equals(0.0))
                    if ((oldPosition.Y - newPosition.Y).Equals(0.0))
                        if ((oldPosition.Z - newPosition.Z).Equals(0.0))
                            return;
                var moveCommand = new MoveSequenceItemCommand3D(SequenceItem,
                    new Vector3D(newPosition.X,
                        newPosition.Y, newPosition.Z), _timeLineEditor);
                CommandManager.RecordCommand(moveCommand);
            }
        }

        /// <inheritdoc />
        public override void UpdateRotation(Vector3 newRotation)
        {
            // This switch uses the layout's dimension count, unlike the content-class test in
            // UpdatePosition; any other count records nothing.
            switch (Layout.Dimensions)
            {
                case 2:
                    // A 2D rotation uses only the Z component of the scene rotation.
                    var rotate2Command = new RotateSequenceItemCommand2D(SequenceItem, newRotation.Z, _timeLineEditor);
                    // The 2D rotation goes through the thread-safe asynchronous recorder, while
                    // the 3D case records directly.
                    CommandManager.RecordCommandThreadSafeAsynchronous(rotate2Command);
                    break;
                case 3:
                    var rotate3Command = new RotateSequenceItemCommand3D(SequenceItem, newRotation.X, newRotation.Y,
                        newRotation.Z, _timeLineEditor);
                    CommandManager.RecordCommand(rotate3Command);
                    break;
            }
        }
    }
}

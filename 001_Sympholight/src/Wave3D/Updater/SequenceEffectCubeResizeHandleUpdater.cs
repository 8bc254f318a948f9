/*
 * Turns a dragged resize handle into a resize-and-move command for a 2D or 3D channel-group effect
 * sequence item. UpdatePosition reads the item's position, size and rotation properties, halves
 * position and size, and hands them with a backwards rotation to the base UpdatePositionSingle,
 * whose results come back doubled. When that reports a real change, the layout's dimensions pick a
 * 2D or 3D command, which is recorded with the command manager. SequenceItem must be set before
 * UpdatePosition is called.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Commands.Timeline;
using Sympholight.Interfaces.Wave3D.Config;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Updater
{
    /// <summary>
    /// Updates the selection arrows position and size, as long as resizing the the selection outlines
    /// </summary>
    public class SequenceEffectCubeResizeHandleUpdater : ResizeHandleUpdaterBase
    {
        /// <summary>
        /// Kept whole so the timeline editor is looked up each time a command is built, not once at
        /// construction.
        /// </summary>
        private readonly IWaveCanvasConfiguration CANVAS_CONFIGURATION;
        /// <summary>
        /// Gets or sets the sequence item being updated
        /// </summary>
        /// <value>
        /// The sequence item being updated
        /// </value>
        public DesignTimeContentObject SequenceItem { get; set; }

        /// <summary>
        /// No guids reach the base, so its guid list is empty. The sticky vector passes through to
        /// the base, where it places the handle and limits resizing to its axes.
        /// </summary>
        public SequenceEffectCubeResizeHandleUpdater(Torverex.Devices.Arrangement.Layout layout, IWaveCanvasConfiguration configuration, Vector3 stickyVector)
            : base(layout, configuration.Editors.CommandManager, configuration.Editors.SelectionManager, stickyVector)
        {
            CANVAS_CONFIGURATION = configuration;
        }

        // updates the position (while marking the arrows in the middle or at the sides, etc)
        public override void UpdatePosition(Vector3 newPosition)
        {
            Vector3 size;
            Vector3 position;
            Quaternion invRotation;

            Vector3 newLedArrayPosition;
            Vector3 newLedArraySize;

            // get device position
            if (this._layout.Dimensions == Torverex.Devices.Arrangement.Layout.DIMENSIONS_2D)
            {
                DesignTimeProperty<Vector2D> prop1 = SequenceItem.GetProperty<Vector2D, Vector2D>(ChannelGroupEffect2DSequenceItem.PropertyPosition);
                DesignTimeProperty<Vector2D> prop2 = SequenceItem.GetProperty<Vector2D, Vector2D>(ChannelGroupEffect2DSequenceItem.PropertySize);
                DesignTimeProperty<double> prop3 = SequenceItem.GetProperty<double, double>(ChannelGroupEffect2DSequenceItem.PropertyAngle);
                if (prop2 == null || prop1 == null)
                    return;

                Vector2D sequencePosition = prop1.Value;
                Vector2D sequenceSize = prop2.Value;
                // Halved because UpdatePositionSingle doubles its outputs. For example, a size X
                // of 4 enters as 2, and a 0.5 drag along X returns (2 + 0.5) * 2 = 5.
                size = new Vector3((float)sequenceSize.X / 2.0f, (float)sequenceSize.Y / 2.0f, (float)0.0f);
                position = new Vector3((float)sequencePosition.X / 2.0f, (float)sequencePosition.Y / 2.0f, (float)0.0f);
                // The negated angle, used as roll, undoes the item's turn about Z so the handle
                // offset is measured along the item's own width and height axes.
                invRotation = Quaternion.CreateFromYawPitchRoll(0, 0, (float)-prop3.Value);
            }
            else
            {
                DesignTimeProperty<Vector3D> prop1 = SequenceItem.GetProperty<Vector3D, Vector3D>(ChannelGroupEffect3DSequenceItem.PropertyPosition);
                DesignTimeProperty<Vector3D> prop2 = SequenceItem.GetProperty<Vector3D, Vector3D>(ChannelGroupEffect3DSequenceItem.PropertySize);
                DesignTimeProperty<double> prop3 = SequenceItem.GetProperty<double, double>(ChannelGroupEffect3DSequenceItem.PropertyPan);
                DesignTimeProperty<double> prop4 = SequenceItem.GetProperty<double, double>(ChannelGroupEffect3DSequenceItem.PropertyRoll);
                DesignTimeProperty<double> prop5 = SequenceItem.GetProperty<double, double>(ChannelGroupEffect3DSequenceItem.PropertyTilt);
                if (prop2 == null || prop1 == null)
                    return;

                Vector3D sequencePosition = prop1.Value;
                Vector3D sequenceSize = prop2.Value;
                size = new Vector3((float)sequenceSize.X / 2.0f, (float)sequenceSize.Y / 2.0f, (float)sequenceSize.Z / 2.0f);
                position = new Vector3((float)sequencePosition.X / 2.0f, (float)sequencePosition.Y / 2.0f, (float)sequencePosition.Z / 2.0f);
                // Tilt, roll and pan are negated and passed in the yaw, pitch and roll slots to
                // form the backwards rotation that UpdatePositionSingle applies to the handle
                // position.
                invRotation = Quaternion.CreateFromYawPitchRoll((float)-prop5.Value, (float)-prop4.Value, (float)-prop3.Value);
            }

            // False means the handle moved less than 0.01 along the sticky axes, so nothing is
            // recorded and the item keeps its values.
            if (!this.UpdatePositionSingle(newPosition, position, size, invRotation, out newLedArrayPosition, out newLedArraySize))
                return;

            // since this is a device, we would like to use the ResizeAndMoveLayoutElementCommandX in order to effect the group
            switch (this._layout.Dimensions)
            {
                case Torverex.Devices.Arrangement.Layout.DIMENSIONS_2D:
                    // The values are already doubled by the base, so they are back on the item's
                    // own position and size scale. The Z components are dropped for 2D.
                    ResizeAndMoveSequenceItemCommand2D command = new ResizeAndMoveSequenceItemCommand2D(
                        SequenceItem,
                        new Vector2D(newLedArrayPosition.X, newLedArrayPosition.Y),
                        new Vector2D(newLedArraySize.X, newLedArraySize.Y),
                        this.CANVAS_CONFIGURATION.Editors.TimeLineEditor.Editor);
                    this._commandManager.RecordCommand(command);
                    return;

                // Any other dimensions value matches neither case, so no command is recorded.
                case Torverex.Devices.Arrangement.Layout.DIMENSIONS_3D:
                    ResizeAndMoveSequenceItemCommand3D command2 = new ResizeAndMoveSequenceItemCommand3D(
                        SequenceItem,
                        new Vector3D(newLedArrayPosition.X, newLedArrayPosition.Y, newLedArrayPosition.Z),
                        new Vector3D(newLedArraySize.X, newLedArraySize.Y, newLedArraySize.Z),
                        this.CANVAS_CONFIGURATION.Editors.TimeLineEditor.Editor);
                    this._commandManager.RecordCommand(command2);
                    return;
            }
        }
    }
}

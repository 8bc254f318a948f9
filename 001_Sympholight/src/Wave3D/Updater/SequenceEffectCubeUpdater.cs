using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Commands.Timeline;
using Sympholight.Timeline.Control;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Updater
{
    /// <summary>
    /// this should be an intelligent updater that can detect exactly what the user is interested in updating (because we can have multiple values or one value updated at the same time) 
    /// </summary>
    public class SequenceEffectCubeUpdater : SystemModelUpdater
    {
        /// <summary>
        /// The editor of the canvas configuration's timeline clone editor, taken when the updater is made.
        /// </summary>
        private readonly TimeLineEditor TIME_LINE_EDITOR;

        /// <summary>
        /// the transform we want to update
        /// </summary>
        [WaveEngine.Framework.RequiredComponent]
        public Transform3D Transform;

        /// <summary>
        /// Gets or sets the sequence item being updated
        /// </summary>
        /// <value>
        /// The sequence item being updated
        /// </value>
        public DesignTimeContentObject SequenceItem { get; set; }

        public SequenceEffectCubeUpdater(Torverex.Devices.Arrangement.Layout layout, Interfaces.Wave3D.Config.IWaveCanvasConfiguration configuration, DesignTimeContentObject sequenceItem)
            : base(layout, configuration.Editors.CommandManager, configuration.Editors.SelectionManager)
        {
            SequenceItem = sequenceItem;
            TIME_LINE_EDITOR = configuration.Editors.TimeLineEditor?.Editor;
        }

        /// <summary>
        /// The incoming position is in half units, and doubling it gives sequence item units.
        /// </summary>
        public override void UpdatePosition(Vector3 newPosition)
        {
            // we should not use exact values, since then we might get some strange result because we have to use converting code in both ways to (but then it will not be correct anymore)
            newPosition = newPosition * 2.0f;

            if (this.SequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                Vector2D originalPosition = this.SequenceItem.GetPropertyValue<Vector2D, Vector2D>(ChannelGroupEffect2DSequenceItem.PropertyPosition);
                // The exact comparison skips recording a no-op command when the drag ends at the
                // same point.
                if ((originalPosition.X - newPosition.X).Equals(0.0f) && (originalPosition.Y - newPosition.Y).Equals(0.0f))
                    return;

                MoveSequenceItemCommand2D command = new MoveSequenceItemCommand2D(this.SequenceItem, new Vector2D(newPosition.X, newPosition.Y), TIME_LINE_EDITOR);
                this._commandManager.RecordCommand(command);
            }
            else if (this.SequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                Vector3D originalPosition = this.SequenceItem.GetPropertyValue<Vector3D, Vector3D>(ChannelGroupEffect3DSequenceItem.PropertyPosition);
                if ((originalPosition.X - newPosition.X).Equals(0.0f) && (originalPosition.Y - newPosition.Y).Equals(0.0f) && (originalPosition.Z - newPosition.Z).Equals(0.0f))
                    return;

                MoveSequenceItemCommand3D command = new MoveSequenceItemCommand3D(this.SequenceItem, new Vector3D(newPosition.X, newPosition.Y, newPosition.Z), TIME_LINE_EDITOR);
                this._commandManager.RecordCommand(command);
            }
        }

        public override void UpdateRotation(Vector3 newRotation)
        {
            switch (this._layout.Dimensions)
            {
                case Torverex.Devices.Arrangement.Layout.DIMENSIONS_2D:
                    // In 2D, only the rotation around Z is applied.
                    RotateSequenceItemCommand2D command = new RotateSequenceItemCommand2D(this.SequenceItem, newRotation.Z, TIME_LINE_EDITOR);
                    this._commandManager.RecordCommand(command);
                    return;

                case Torverex.Devices.Arrangement.Layout.DIMENSIONS_3D:
                    RotateSequenceItemCommand3D command2 = new RotateSequenceItemCommand3D(this.SequenceItem, newRotation.X, newRotation.Y, newRotation.Z, TIME_LINE_EDITOR);
                    this._commandManager.RecordCommand(command2);
                    return;
            }
        }
    }
}

namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Undo;
    using SympholightCore.Arrangement;

    /// <summary>
    /// Provides the undo/redo implementation to change the absolute rotation
    /// of the selected layout elements.
    ///
    /// All operations are performed in relation to the respective coordinates
    /// of the elements (i.e. not in any common frame).
    /// </summary>
    public sealed class RotateLayoutElementsAbsCommand : AbstractCommand
    {
        /// <summary>
        /// The unique ID of the layout.
        /// </summary>
        private readonly Guid id;

        /// <summary>
        /// The layout model.
        /// </summary>
        private readonly LayoutModel model;

        /// <summary>
        /// The indices of the fixtures in the layout that have to be rotated.
        /// </summary>
        private readonly int[] items;

        /// <summary>
        /// The new pan angle of the fixtures.
        /// </summary>
        private readonly double[] newPan;

        /// <summary>
        /// The new tilt angle of the fixtures.
        /// </summary>
        private readonly double[] newTilt;

        /// <summary>
        /// The new roll angle of the fixtures.
        /// </summary>
        private readonly double[] newRoll;

        /// <summary>
        /// The original pan angle of the fixtures.
        /// </summary>
        private readonly double[] origPan;

        /// <summary>
        /// The original tilt angle of the fixtures.
        /// </summary>
        private readonly double[] origTilt;

        /// <summary>
        /// The original roll angle of the fixtures.
        /// </summary>
        private readonly double[] origRoll;

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="layout">The layout containing the fixtures to be rotated.</param>
        /// <param name="items">An array with the indices of the fixtures.</param>
        /// <param name="pan">The new pan angle of the fixtures.</param>
        /// <param name="tilt">The new tilt angle of the fixtures.</param>
        /// <param name="roll">The new roll angle of the fixtures.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        public RotateLayoutElementsAbsCommand(Layout layout, int[] items, double pan, double tilt, double roll,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // The layout is stored as model plus ID and is looked up again on each execute and
            // undo.
            this.model = layout.Model;
            this.id = layout.ID;
            this.items = items;

            // All arrays have items.Length entries, indexed in the same order as items.
            this.newPan = new double[items.Length];
            this.newTilt = new double[items.Length];
            this.newRoll = new double[items.Length];
            this.origPan = new double[items.Length];
            this.origTilt = new double[items.Length];
            this.origRoll = new double[items.Length];

            // The same pan, tilt and roll are set for every selected element.
            for (var i = 0; i < items.Length; i += 1)
            {
                this.newPan[i] = pan;
                this.newTilt[i] = tilt;
                this.newRoll[i] = roll;
            }
        }

        /// <summary>
        /// Executes rotation the layout elements.
        /// </summary>
        protected override void ExecuteCore()
        {
            var l = this.model.GetLayout(this.id);
            for (int i = 0; i < this.items.Length; i += 1)
            {
                // Pan is read from RotZ, tilt from RotY and roll from RotX; undo depends on this
                // mapping matching what RotateAbsolute writes.
                this.origPan[i] = l.Elements[this.items[i]].RotZ;
                this.origTilt[i] = l.Elements[this.items[i]].RotY;
                this.origRoll[i] = l.Elements[this.items[i]].RotX;
            }

            // RotateAbsolute sets absolute angles, so undo only has to write back the captured
            // per-element angles.
            l.RotateAbsolute(this.items, this.newPan, this.newTilt, this.newRoll);
        }

        /// <summary>
        /// Undoes the rotation the layout elements.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var l = this.model.GetLayout(this.id);
            // Each element gets its own original angles back, even though they all received the
            // same new angles.
            l.RotateAbsolute(this.items, this.origPan, this.origTilt, this.origRoll);
        }

        /// <summary>
        /// Determines if the UnExecute operation can be performed.
        /// </summary>
        /// <returns>True if the UnExecute operaiton can be performed; False otherwise.</returns>
        protected override bool CoreCanUnExecute()
        {
            return true;
        }
    }
}

namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Commands;
    using Torverex.Devices.Arrangement;

    /// <summary>
    /// Provides the undo/redo implementation to change the absolute rotation
    /// of the selected layout elements through a given center coordinate.
    ///
    /// All operations are performed in relation to the respective coordinates
    /// of the elements (i.e. not in any common frame).
    /// </summary>
    public sealed class RotateLayoutElementsAbsoluteWithCenterCommand : AbstractCommand
    {
        /// <summary>
        /// The current global merge handle.
        /// </summary>
        private static int currentMergeHandle;

        /// <summary>
        /// Merge handle.
        /// </summary>
        private readonly int handle;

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
        /// The center X-coordinate of the fixtures to be rotated.
        /// </summary>
        private readonly double centerX;

        /// <summary>
        /// The center Y-coordinate of the fixtures to be rotated.
        /// </summary>
        private readonly double centerY;

        /// <summary>
        /// The center Z-coordinate of the fixtures to be rotated.
        /// </summary>
        private readonly double centerZ;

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
        /// <param name="centerX">Center X of the fixtures.</param>
        /// <param name="centerY">Center Y of the fixtures.</param>
        /// <param name="centerZ">Center Z of the fixtures.</param>
        /// <param name="pan">The new pan angle of the fixtures.</param>
        /// <param name="tilt">The new tilt angle of the fixtures.</param>
        /// <param name="roll">The new roll angle of the fixtures.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        public RotateLayoutElementsAbsoluteWithCenterCommand(Layout layout, int[] items, double centerX, double centerY, double centerZ,
            double pan, double tilt, double roll, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // The handle is read from this class's own static counter, which is separate from the
            // move and relative-rotate handles.
            this.handle = currentMergeHandle;

            this.model = layout.Model;
            this.id = layout.ID;
            this.items = items;

            this.centerX = centerX;
            this.centerY = centerY;
            this.centerZ = centerZ;

            this.newPan = new double[items.Length];
            this.newTilt = new double[items.Length];
            this.newRoll = new double[items.Length];
            this.origPan = new double[items.Length];
            this.origTilt = new double[items.Length];
            this.origRoll = new double[items.Length];

            // All selected elements get the same target angles; the center is used only for the
            // position change.
            for (var i = 0; i < items.Length; i += 1)
            {
                this.newPan[i] = pan;
                this.newTilt[i] = tilt;
                this.newRoll[i] = roll;
            }
        }

        /// <summary>
        /// Increments the global merge handle.
        /// </summary>
        public static void IncrementMergeHandle()
        {
            // The counter starts at 0 and only IncrementMergeHandle changes it; calling it makes
            // later commands stop merging into earlier ones.
            currentMergeHandle += 1;
        }

        /// <summary>
        /// Executes rotation the layout elements.
        /// </summary>
        protected override void ExecuteCore()
        {
            var l = this.model.GetLayout(this.id);
            for (int i = 0; i < this.items.Length; i += 1)
            {
                // Pan, tilt and roll come from RotZ, RotY and RotX, the same mapping the absolute
                // rotate command uses.
                this.origPan[i] = l.Elements[this.items[i]].RotZ;
                this.origTilt[i] = l.Elements[this.items[i]].RotY;
                this.origRoll[i] = l.Elements[this.items[i]].RotX;
            }

            l.RotateAbsoluteWithCenter(this.items, this.centerX, this.centerY, this.centerZ, this.newPan, this.newTilt, this.newRoll);
        }

        /// <summary>
        /// Undoes the rotation the layout elements.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var l = this.model.GetLayout(this.id);

            // Undo applies the captured angles about the same center, which brings the elements
            // back to their earlier orientation.
            l.RotateAbsoluteWithCenter(this.items, this.centerX, this.centerY, this.centerZ, this.origPan, this.origTilt, this.origRoll);
        }

        /// <summary>
        /// Determines if the UnExecute operation can be performed.
        /// </summary>
        /// <returns>True if the UnExecute operaiton can be performed; False otherwise.</returns>
        protected override bool CoreCanUnExecute()
        {
            return true;
        }

        /// <summary>
        /// Tries to merge with another command to avoid creation of multiple
        /// undo steps when multiple reactivation happens continuously.
        /// </summary>
        /// <param name="followingCommand">Another command.</param>
        /// <returns>True if the command was merged; false otherwise.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            // On a match the following command is absorbed and its target angles are taken over,
            // while this command keeps its original angles.
            RotateLayoutElementsAbsoluteWithCenterCommand followingRotateCommand = followingCommand as RotateLayoutElementsAbsoluteWithCenterCommand;
            if (followingRotateCommand != null)
            {
                if (followingRotateCommand.handle.Equals(this.handle))
                {
                    Array.Copy(followingRotateCommand.newPan, this.newPan, this.newPan.Length);
                    Array.Copy(followingRotateCommand.newTilt, this.newTilt, this.newTilt.Length);
                    Array.Copy(followingRotateCommand.newRoll, this.newRoll, this.newRoll.Length);
                    return true;
                }
            }

            return false;
        }
    }
}

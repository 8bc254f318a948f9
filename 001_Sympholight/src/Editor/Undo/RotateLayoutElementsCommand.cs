namespace Sympholight.Editor.Undo
{
    using Sympholight.PropertyEditor.LayoutModel;
    using Sympholight.Undo;
    using SympholightCore.Arrangement;
    using WaveEngine.Common.Math;

    /// <summary>
    /// Provides the undo/redo implementation to change the relative rotation
    /// of the selected layout elements through a given center coordinate.
    ///
    /// All operations are performed in relation to a given center of rotation.
    /// </summary>
    public sealed class RotateLayoutElementsCommand : AbstractCommand
    {
        /// <summary>
        /// Gets or sets the current merge handle.
        /// </summary>
        public static int CurrentMergeHandle { get; private set; }

        /// <summary>
        /// The merge handle.
        /// </summary>
        private readonly int handle;

        /// <summary>
        /// The unique ID of the layout.
        /// </summary>
        private readonly System.Guid id;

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
        /// The pan angle of the fixtures.
        /// </summary>
        private double pan;

        /// <summary>
        /// The tilt angle of the fixtures.
        /// </summary>
        private double tilt;

        /// <summary>
        /// The roll angle of the fixtures.
        /// </summary>
        private double roll;

        /// <summary>
        /// The selection object.
        /// </summary>
        private readonly FixtureSelectionObject fso;

        /// <summary>
        /// The layout model.
        /// </summary>
        private readonly LayoutModel model;

        /// <summary>
        /// The pan angle used to undo the rotation.
        /// </summary>
        private double undoPan;

        /// <summary>
        /// The tilt angle used to undo the rotation.
        /// </summary>
        private double undoTilt;

        /// <summary>
        /// The roll angle used to undo the rotation.
        /// </summary>
        private double undoRoll;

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
        /// <param name="fso">The fixture selection object. Used to update the rotation object</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        public RotateLayoutElementsCommand(Layout layout, int[] items, double centerX, double centerY, double centerZ, double pan, double tilt, double roll, FixtureSelectionObject fso, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // The handle freezes the counter at construction time; a drag merges only while
            // IncrementMergeHandle has not been called.
            this.handle = CurrentMergeHandle;

            this.model = layout.Model;
            this.id = layout.ID;
            this.items = items;

            this.centerX = centerX;
            this.centerY = centerY;
            this.centerZ = centerZ;

            this.pan = pan;
            this.tilt = tilt;
            this.roll = roll;

            this.fso = fso;

            // The undo angles start as the negation of the applied delta, so a relative rotation
            // by +10 is undone by -10.
            this.undoPan = -pan;
            this.undoTilt = -tilt;
            this.undoRoll = -roll;
        }

        /// <summary>
        /// Increments the global merge handle.
        /// </summary>
        public static void IncrementMergeHandle()
        {
            // This counter also serves as the merge handle for RotateSequenceItemCommand2D and
            // RotateSequenceItemCommand3D.
            CurrentMergeHandle += 1;
        }

        /// <summary>
        /// Tries to merge this RotateLayoutElementsCommand command with a command
        /// following it, i.e. merge the two rotations into one to reduce number of
        /// commands.
        /// </summary>
        /// <param name="followingCommand">Another command.</param>
        /// <returns>true if the command can be merged, false otherwise.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            RotateLayoutElementsCommand followingRotateCommand = followingCommand as RotateLayoutElementsCommand;
            if (followingRotateCommand != null)
            {
                if (followingRotateCommand.handle.Equals(this.handle))
                {
                    // Relative deltas add up when merged, for example pan 5 then 3 gives a total
                    // pan of 8 and an undoPan of -8.
                    this.pan += followingRotateCommand.pan;
                    this.tilt += followingRotateCommand.tilt;
                    this.roll += followingRotateCommand.roll;

                    this.undoPan -= followingRotateCommand.pan;
                    this.undoTilt -= followingRotateCommand.tilt;
                    this.undoRoll -= followingRotateCommand.roll;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Executes rotation the layout elements.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Rotation happens about the stored center by the accumulated delta.
            this.model.GetLayout(this.id).RotateRelativeWithCenter(this.items, this.centerX, this.centerY, this.centerZ, this.pan, this.tilt, this.roll);

            // RotateGroup is updated with the same delta in (roll, tilt, pan) order, matching the
            // X, Y and Z components, so the selection's rotation stays in step with the elements.
            this.fso.RotateGroup += new Vector3((float)this.roll, (float)this.tilt, (float)this.pan);
        }

        /// <summary>
        /// Undoes the rotation the layout elements.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo rotates by the negated total about the same center and adds the negated delta
            // to RotateGroup.
            this.model.GetLayout(this.id).RotateRelativeWithCenter(this.items, this.centerX, this.centerY, this.centerZ, this.undoPan, this.undoTilt, this.undoRoll);

            this.fso.RotateGroup += new Vector3((float)this.undoRoll, (float)this.undoTilt, (float)this.undoPan);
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

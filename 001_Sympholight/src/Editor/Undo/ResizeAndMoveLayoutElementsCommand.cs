namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Undo;
    using SympholightCore.Arrangement;

    /// <summary>
    /// Provides the undo/redo implementation for resizing and moving a number
    /// of fixtures in the layout on the stage.
    ///
    /// Resizing of a fixture results in changes of its width, height and depth.
    /// </summary>
    public sealed class ResizeAndMoveLayoutElementsCommand : AbstractCommand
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
        /// Merge handle.
        /// </summary>
        private readonly int handle;

        /// <summary>
        /// The indices of the selected fixtures to resize.
        /// </summary>
        private readonly int[] items;

        /// <summary>
        /// The new widths of the items (fixtures).
        /// </summary>
        private double[] newWidth;

        /// <summary>
        /// the new heights of the items (fixtures).
        /// </summary>
        private double[] newHeight;

        /// <summary>
        /// The new depths of the items (fixtures).
        /// </summary>
        private double[] newDepth;

        /// <summary>
        /// The new X positions of the items (fixtures).
        /// </summary>
        private double[] newPosX;

        /// <summary>
        /// The new Y positions of the items (fixtures).
        /// </summary>
        private double[] newPosY;

        /// <summary>
        /// The new Z positions of the items (fixtures).
        /// </summary>
        private double[] newPosZ;

        /// <summary>
        /// The original widths of the items (fixtures).
        /// </summary>
        private readonly double[] origWidth;

        /// <summary>
        /// The original heights of the items (fixtures).
        /// </summary>
        private readonly double[] origHeight;

        /// <summary>
        /// The original depths of the items (fixtures).
        /// </summary>
        private readonly double[] origDepth;

        /// <summary>
        /// The original X positions of the items (fixtures).
        /// </summary>
        private readonly double[] origPosX;

        /// <summary>
        /// The original Y positions of the items (fixtures).
        /// </summary>
        private readonly double[] origPosY;

        /// <summary>
        /// The original Z positions of the items (fixtures).
        /// </summary>
        private readonly double[] origPosZ;

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="layout">The layout containing the fixtures to be resized.</param>
        /// <param name="items">An array with the indices of the fixtures.</param>
        /// <param name="newWidth">The new width of the fixture.</param>
        /// <param name="newHeight">The new height of the fixture.</param>
        /// <param name="newDepth">The new depth of the fixture.</param>
        /// <param name="posX">The new X position of the fixture.</param>
        /// <param name="posY">The new Y position of the fixture.</param>
        /// <param name="posZ">The new Z position of the fixture.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        /// <exception cref="ArgumentException"/>
        public ResizeAndMoveLayoutElementsCommand(Layout layout, int[] items, double newWidth, double newHeight, double newDepth,
            double posX, double posY, double posZ, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // Each size is checked against the minimums defined on MoveLayoutElementsCommand, so
            // this command and the move command share the same lower limits.
            if (newWidth < MoveLayoutElementsCommand.minimumWidth)
            {
                throw new ArgumentException("The new size is too small.", "newWidth");
            }

            if (newHeight < MoveLayoutElementsCommand.minimumHeight)
            {
                throw new ArgumentException("The new size is too small.", "newHeight");
            }

            if (newDepth < MoveLayoutElementsCommand.minimumDepth)
            {
                throw new ArgumentException("The new size is too small.", "newDepth");
            }

            // The handle is taken at construction time, and later drag steps merge into this
            // command only while the shared move handle still has the same value.
            this.handle = MergeHandle;

            this.model = layout.Model;
            this.id = layout.ID;
            this.items = items;

            // Every per-item array has items.Length entries and lines up with items by index; an
            // empty items array gives empty arrays and a command that changes nothing.
            this.newWidth = new double[items.Length];
            this.newHeight = new double[items.Length];
            this.newDepth = new double[items.Length];
            this.newPosX = new double[items.Length];
            this.newPosY = new double[items.Length];
            this.newPosZ = new double[items.Length];
            this.origWidth = new double[items.Length];
            this.origHeight = new double[items.Length];
            this.origDepth = new double[items.Length];
            this.origPosX = new double[items.Length];
            this.origPosY = new double[items.Length];
            this.origPosZ = new double[items.Length];

            // One width, height, depth and position is copied to every selected fixture, so all of
            // them end up with the same size and the same absolute position.
            for (var i = 0; i < this.items.Length; i += 1)
            {
                this.newWidth[i] = newWidth;
                this.newHeight[i] = newHeight;
                this.newDepth[i] = newDepth;
                this.newPosX[i] = posX;
                this.newPosY[i] = posY;
                this.newPosZ[i] = posZ;
            }
        }

        /// <summary>
        /// Gets the current merge handle of the move commands.
        /// </summary>
        private static int MergeHandle
        {
            get
            {
                return MoveLayoutElementsCommand.CurrentMergeHandle;
            }
        }

        /// <summary>
        /// Executes resizing and moving of all fixtures.
        /// </summary>
        protected override void ExecuteCore()
        {
            // The current values are read on every execute, so a redo after an undo captures fresh
            // originals instead of reusing stale ones.
            var l = this.model.GetLayout(this.id);

            for (var i = 0; i < this.items.Length; i += 1)
            {
                var element = l.Elements[this.items[i]];
                this.origWidth[i] = element.Width;
                this.origHeight[i] = element.Height;
                this.origDepth[i] = element.Depth;
                this.origPosX[i] = element.PosX;
                this.origPosY[i] = element.PosY;
                this.origPosZ[i] = element.PosZ;
            }

            // Resize runs before MoveAbs here, and undo uses the same order, so the position set
            // last is the one that remains.
            l.Resize(this.items, this.newWidth, this.newHeight, this.newDepth);
            l.MoveAbs(this.items, this.newPosX, this.newPosY, this.newPosZ);
        }

        /// <summary>
        /// Undoes resizing and moving of all fixtures.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var l = this.model.GetLayout(this.id);
            // Undo restores each fixture's own captured size and position, so fixtures that
            // differed before the step get back their different values.
            l.Resize(this.items, this.origWidth, this.origHeight, this.origDepth);
            l.MoveAbs(this.items, this.origPosX, this.origPosY, this.origPosZ);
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
            // Only another command of this type with an equal handle is absorbed; items and layout
            // are not compared, so the following command is assumed to target the same selection.
            ResizeAndMoveLayoutElementsCommand followingMoveCommand = followingCommand as ResizeAndMoveLayoutElementsCommand;
            if (followingMoveCommand != null)
            {
                if (followingMoveCommand.handle.Equals(this.handle))
                {
                    // The following command's arrays replace this command's arrays by reference,
                    // while the originals from the first execute are kept, so one undo returns to
                    // the state before the whole drag.
                    this.newPosX = followingMoveCommand.newPosX;
                    this.newPosY = followingMoveCommand.newPosY;
                    this.newPosZ = followingMoveCommand.newPosZ;
                    this.newWidth = followingMoveCommand.newWidth;
                    this.newHeight = followingMoveCommand.newHeight;
                    this.newDepth = followingMoveCommand.newDepth;

                    return true;
                }
            }

            return false;
        }
    }
}

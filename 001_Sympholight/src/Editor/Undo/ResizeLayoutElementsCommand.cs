namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Undo;
    using SympholightCore.Arrangement;

    /// <summary>
    /// Provides the undo/redo implementation for resizing all previously selected
    /// elements in the layout on the stage.
    ///
    /// Resizing of an element results in changes of its width, height and depth.
    /// </summary>
    public sealed class ResizeLayoutElementsCommand : AbstractCommand
    {
        /// <summary>
        /// The indices of the fixtures in the layout that have to be resized.
        /// </summary>
        private readonly int[] items;

        /// <summary>
        /// The unique ID of the layout.
        /// </summary>
        private readonly Guid id;

        /// <summary>
        /// The layout model.
        /// </summary>
        private readonly LayoutModel model;

        /// <summary>
        /// The new widths of the fixture.
        /// </summary>
        private readonly double[] newWidth;

        /// <summary>
        /// The new heights of the fixtures.
        /// </summary>
        private readonly double[] newHeight;

        /// <summary>
        /// The new depths of the selected fixtures.
        /// </summary>
        private readonly double[] newDepth;

        /// <summary>
        /// The original widths of the fixtures.
        /// </summary>
        private readonly double[] origWidth;

        /// <summary>
        /// The original heights of the fixtures.
        /// </summary>
        private readonly double[] origHeight;

        /// <summary>
        /// The original depths of the fixtures.
        /// </summary>
        private readonly double[] origDepth;

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="layout">The layout containing the fixtures to be resized.</param>
        /// <param name="items">An array with the indices of the fixtures.</param>
        /// <param name="newWidth">The new width of the fixture.</param>
        /// <param name="newHeight">The new height of the fixture.</param>
        /// <param name="newDepth">The new depth of the fixture.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        public ResizeLayoutElementsCommand(Layout layout, int[] items, double[] newWidth, double[] newHeight, double[] newDepth,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // The layout is stored as model plus ID and looked up again on each execute and undo.
            this.model = layout.Model;
            this.id = layout.ID;
            this.items = items;

            // The caller's arrays are kept by reference and must hold one value per entry of
            // items, in the same order.
            this.newWidth = newWidth;
            this.newHeight = newHeight;
            this.newDepth = newDepth;

            // Buffers for the original sizes are sized to items and filled only when the command
            // executes.
            this.origWidth = new double[items.Length];
            this.origHeight = new double[items.Length];
            this.origDepth = new double[items.Length];
        }

        /// <summary>
        /// Executes resizing of all selected fixtures.
        /// </summary>
        protected override void ExecuteCore()
        {
            Layout l = this.model.GetLayout(this.id);
            // The current sizes are captured on every execute, so redo after undo records fresh
            // values.
            for (int i = 0; i < this.items.Length; i += 1)
            {
                var element = l.Elements[this.items[i]];
                this.origWidth[i] = element.Width;
                this.origHeight[i] = element.Height;
                this.origDepth[i] = element.Depth;
            }

            // Each element gets its own new size from the arrays, unlike the resize-and-move
            // command, which gives every element the same size.
            l.Resize(this.items, this.newWidth, this.newHeight, this.newDepth);
        }

        /// <summary>
        /// Undoes resizing of all selected fixturess.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var l = this.model.GetLayout(this.id);
            l.Resize(this.items, this.origWidth, this.origHeight, this.origDepth);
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
        /// <returns>False in all cases.</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            // Merging is never done, so each resize step becomes a separate undo entry.
            return false;
        }
    }
}

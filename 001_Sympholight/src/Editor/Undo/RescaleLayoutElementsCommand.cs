namespace Sympholight.Editor.Undo
{
    using System;
    using Sympholight.Commands;
    using Torverex.Devices.Arrangement;

    /// <summary>
    /// Provides the undo/redo implementation for stretching elements in the
    /// layout on the stage.
    ///
    /// Stretch rescales the position and the dimensions of the selected
    /// elements.
    /// </summary>
    public sealed class RescaleLayoutElementsCommand : AbstractCommand
    {
        /// <summary>
        /// The layout model.
        /// </summary>
        private readonly LayoutModel model;

        /// <summary>
        /// The unique ID of the layout.
        /// </summary>
        private readonly Guid id;

        /// <summary>
        /// The indices of the fixtures in the layout that have their fixtures to be rescaled.
        /// </summary>
        private readonly int[] items;

        /// <summary>
        /// The center X-coordinate of the fixtures to be rescaled.
        /// </summary>
        private readonly double centerX;

        /// <summary>
        /// The center Y-cordinate of the fixtures to be rescaled.
        /// </summary>
        private readonly double centerY;

        /// <summary>
        /// The center Z-coordinate of the fixtures to be rescaled.
        /// </summary>
        private readonly double centerZ;

        /// <summary>
        /// The scale of all the fixtures.
        /// </summary>
        private readonly double scale;

        /// <summary>
        /// Creates a new instance of the command.
        /// </summary>
        /// <param name="layout">The layout in which fixtures need to be rescaled.</param>
        /// <param name="items">An array with the indices of the fixtures.</param>
        /// <param name="centerX">Center X-pos of fixtures.</param>
        /// <param name="centerY">Center Y-pos of fixtures.</param>
        /// <param name="centerZ">Center Z-pos of fixtures.</param>
        /// <param name="scale">The scale amount. Is the same for all the fixtures.</param>
        /// <param name="focus">A method to be used to bring the focus back to the responsible component when the command is executed.</param>
        /// <exception cref="ArgumentException"/>
        public RescaleLayoutElementsCommand(Layout layout, int[] items, double centerX, double centerY, double centerZ,
            double scale, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // Zero would make the undo factor 1 / scale infinite, and a negative factor would
            // mirror the elements, so only positive values are accepted.
            if (scale <= 0)
            {
                // The check admits any positive double, such as 0.5, so a fractional scale is
                // allowed.
                throw new ArgumentException("The scale must be a positive integer", "scale");
            }

            // Only the model and the layout ID are kept, so each execute and undo looks the layout
            // up again instead of holding this Layout instance.
            this.model = layout.Model;
            this.id = layout.ID;
            this.items = items;
            this.centerX = centerX;
            this.centerY = centerY;
            this.centerZ = centerZ;
            this.scale = scale;
        }

        /// <summary>
        /// Executes rescaling of the layout.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Elements are rescaled about the stored center, so a point at the center itself does
            // not move.
            this.model.GetLayout(this.id).Rescale(this.items, this.centerX, this.centerY, this.centerZ, this.scale);
        }

        /// <summary>
        /// Undo rescaling of the layout.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo applies the reciprocal factor about the same center, for example 2 then 0.5,
            // which brings positions and sizes back up to floating-point rounding.
            this.model.GetLayout(this.id).Rescale(this.items, this.centerX, this.centerY, this.centerZ, 1 / this.scale);
        }

        /// <summary>
        /// Determines if the UnExecute operation can be performed.
        /// </summary>
        /// <returns>True if the UnExecute operaiton can be performed; False otherwise.</returns>
        protected override bool CoreCanUnExecute()
        {
            // The constructor already rejects scale <= 0, so this returns true for every instance
            // it builds.
            return Math.Abs(this.scale) > 0;
        }
    }
}

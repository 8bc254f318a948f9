namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Align is zero, so an unset operation aligns the selected blocks.
    /// </summary>
    public enum BlockMoveOperation
    {
        /// <summary>
        /// Align selected blocks.
        /// </summary>
        Align,

        /// <summary>
        /// Space blocks in a way that distance between them all the same.
        /// </summary>
        SpaceEvenly,

        /// <summary>
        /// Distribute blocks equally between left and right limit points.
        /// </summary>
        Distribute,
    }
}

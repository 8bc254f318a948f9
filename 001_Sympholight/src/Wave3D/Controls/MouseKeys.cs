namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// Only controlling mouse inside of the set bounds.
    /// </summary>
    public enum MouseKeys
    {
        /// <summary>
        /// Left mouse button.
        /// </summary>
        Left,

        /// <summary>
        /// Middle mouse button.
        /// </summary>
        Middle,

        /// <summary>
        /// Right mouse button.
        /// </summary>
        Right,

        /// <summary>
        /// Mouse wheel - turned to up.
        /// </summary>
        WheelUp,

        /// <summary>
        /// Mouse wheel - turned down.
        /// </summary>
        WheelDown,

        /// <summary>
        /// Move of the X axis [-1 ; 1].
        /// </summary>
        AxisX,

        /// <summary>
        /// Move of the Y axis [-1 ; 1].
        /// </summary>
        AxisY,
    }
}

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// Defines the direction in the Scene.
    /// Xo is left -> bottom.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Numeric values follow declaration order; Up is zero and the default.
        /// </summary>
        Up,

        Down,

        Left,

        Right,

        Forward,

        Backwards,
    }
}

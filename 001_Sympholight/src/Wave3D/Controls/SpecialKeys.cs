namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// Some special keys mainly used for the mouse controlling.
    /// </summary>
    public enum SpecialKeys
    {
        /// <summary>
        /// Value is 0.
        /// </summary>
        ValueZero,

        /// <summary>
        /// Value is 1.
        /// </summary>
        ValueOne,

        /// <summary>
        /// Enable mouse input. But the mouse is not controlling any keys at that point.
        /// </summary>
        MouseOnKeyboard,

        /// <summary>
        /// Disable mouse input - controlling keys.
        /// </summary>
        MouseOnNotKeyboard,
    }
}

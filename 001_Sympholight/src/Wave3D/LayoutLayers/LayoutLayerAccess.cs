namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// Locked is zero, so default(LayoutLayerAccess) is Locked, not Unlocked.
    /// </summary>
    public enum LayoutLayerAccess
    {
        /// <summary>
        /// Indicates that the input elements are locked.
        /// </summary>
        Locked,

        /// <summary>
        /// Indicates that the input elements are unlocked.
        /// </summary>
        Unlocked,
    }
}

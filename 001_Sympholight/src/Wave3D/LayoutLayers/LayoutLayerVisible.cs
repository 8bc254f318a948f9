namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// Visible is zero, so a default value reads as visible.
    /// </summary>
    public enum LayoutLayerVisible
    {
        /// <summary>
        /// Indicates that the input elements are visible.
        /// </summary>
        Visible,

        /// <summary>
        /// Indicates that the input elements are hidden.
        /// </summary>
        Hidden,
    }
}

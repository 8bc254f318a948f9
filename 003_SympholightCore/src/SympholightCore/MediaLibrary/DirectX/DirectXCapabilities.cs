namespace SympholightCore.MediaLibrary.DirectX
{
    /// <summary>
    /// Defines the available DirectX processors
    /// </summary>
    public enum DirectXCapabilities
    {
        /// <summary>
        /// No DirectX capabilities available
        /// </summary>
        None = 0x0000000,

        /// <summary>
        /// Software rasterizer present.
        /// </summary>
        SoftwareRenderer = 0x0000010,

        /// <summary>
        /// Hardware rasterizer present.
        /// </summary>
        HardwareRenderer = 0x0000011,

        /// <summary>
        /// DirectX 11 hardware is present.
        /// </summary>
        HardwareRendererExtended = 0x0000012,

        /// <summary>
        /// The debug version of the DirectX runtime is available.
        /// </summary>
        DebuggingFeaturesAvailable = 0x0000014
    }
}

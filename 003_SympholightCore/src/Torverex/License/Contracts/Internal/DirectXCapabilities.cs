namespace Torverex.License.Contracts.Internal
{
    /// <summary>
    /// What the machine's DirectX offers the renderer; the core logs it at the start and on each
    /// change, the licence view shows it.
    /// </summary>
    public enum DirectXCapabilities
    {
        Unknown,
        Unsupported,
        Unusable,
        TooLowPerformance,
        Software,
        Hardware2D,
        Hardware2D3D,
        FeatureLevel1,
        FeatureLevel2,
        FeatureLevel3
    }
}

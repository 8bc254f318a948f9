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
        FeatureLevel3,
        // the Direct3D versions the licence view names (none, 9 compatible, 10, 11, 10 and 11
        // with shader model 5.0)
        None,
        V9Compat,
        V10,
        V11,
        V10WithSm50,
        V11WithSm50,
        // the device classes the about window names, combined as flags
        Device6X9 = 16,
        DeviceAbove = 32
    }
}

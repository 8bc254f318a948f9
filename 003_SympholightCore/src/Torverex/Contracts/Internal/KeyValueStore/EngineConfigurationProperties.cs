namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// The identifiers of the render engine settings kept in the engine configuration. The store's
    /// own key names are not in this tree: each identifier is the setting's name.
    /// </summary>
    public static class EngineConfigurationProperties
    {
        public const string InstanceNamePropertyIdentifier = "InstanceName";
        public const string MinimumLogLevelPropertyIdentifier = "MinimumLogLevel";
        public const string DisableOpenClPropertyIdentifier = "DisableOpenCl";
        public const string RenderTargetPropertyIdentifier = "RenderTarget";
        public const string ChannelMergeMethodPropertyIdentifier = "ChannelMergeMethod";
        public const string FrameRatePropertyIdentifier = "FrameRate";
        public const string DisableRenderingPropertyIdentifier = "DisableRendering";
        public const string EnetMacBlacklistPropertyIdentifier = "EnetMacBlacklist";
        public const string EnetMacWhitelistPropertyIdentifier = "EnetMacWhitelist";
        public const string EnetIpBlacklistPropertyIdentifier = "EnetIpBlacklist";
        public const string EnetIpWhitelistPropertyIdentifier = "EnetIpWhitelist";
    }
}

namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// Which content a render engine renders; stored in the engine configuration by member name.
    /// </summary>
    public enum RenderTarget
    {
        LiveContent,
        PreviewContent,
        TestingContent
    }
}

namespace SympholightCore.AppConfiguration.Overrides
{
    /// <summary>
    /// The platform features of a client (UEmbedded) running Linux: those of
    /// <see cref="PlatformFeaturesPi"/>.
    /// </summary>
    public sealed class PlatformFeaturesClient : PlatformFeaturesPi
    {
    }
}

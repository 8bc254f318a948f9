namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The features of a Deno device: a platform whose packages the package manager handles the
    /// Deno way.
    /// </summary>
    public interface IDenoPlatformFeatures : IPlatformFeatures
    {
    }
}

using Torverex.Contracts.Providers;

namespace Torverex.Contracts.Internal.Logging
{
    /// <summary>
    /// The log access the program's own views get.
    /// </summary>
    public interface ILogAccessProviderInternal : ILogAccessProvider
    {
    }
}

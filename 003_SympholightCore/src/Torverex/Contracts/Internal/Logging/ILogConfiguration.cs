using log4net.Repository.Hierarchy;
using Torverex.Contracts.Providers;

namespace Torverex.Contracts.Internal.Logging
{
    /// <summary>
    /// The program's logging: every logger writes into <see cref="LoggerHierarchy"/>; warnings and
    /// worse are passed on to <see cref="NotifierHierarchy"/>, whose appenders show them to the
    /// user. Frontends add their appenders to both.
    /// </summary>
    public interface ILogConfiguration
    {
        Hierarchy LoggerHierarchy { get; }

        Hierarchy NotifierHierarchy { get; }

        ILogAccessProvider LogAccessProvider { get; }

        ILogAccessProviderInternal LogAccessProviderInternal { get; }

        void Configure();
    }
}

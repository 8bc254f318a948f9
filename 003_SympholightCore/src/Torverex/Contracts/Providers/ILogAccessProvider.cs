using System.Collections.Generic;
using Torverex.Contracts.Logging;

namespace Torverex.Contracts.Providers
{
    /// <summary>
    /// The latest entries of the program's log, oldest first.
    /// </summary>
    public interface ILogAccessProvider
    {
        /// <summary>
        /// How many entries are kept at most.
        /// </summary>
        int MaxLogEntriesCount { get; }

        IReadOnlyList<ILogEntry> GetEvents();

        IReadOnlyList<ILogEntry> GetEvents(LogSeverityFilter filter);
    }
}

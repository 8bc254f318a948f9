using System;

namespace Torverex.Contracts.Logging
{
    /// <summary>
    /// One entry of the program's log.
    /// </summary>
    public interface ILogEntry
    {
        LogSeverity Severity { get; }

        DateTime TimeStamp { get; }

        /// <summary>
        /// The logger that wrote the entry.
        /// </summary>
        string Context { get; }

        string Message { get; }

        /// <summary>
        /// True when the entry was also passed on to the user's notifications.
        /// </summary>
        bool Notify { get; }
    }
}

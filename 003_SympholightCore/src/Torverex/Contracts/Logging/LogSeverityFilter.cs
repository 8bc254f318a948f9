using System;

namespace Torverex.Contracts.Logging
{
    /// <summary>
    /// The severities a query asks for, combined; no flag at all asks for every severity.
    /// </summary>
    [Flags]
    public enum LogSeverityFilter
    {
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        Fatal = 16
    }
}

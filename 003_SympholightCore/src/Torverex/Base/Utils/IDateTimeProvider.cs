using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// The program's clock: the local time of the configured time zone, and the time zones the
    /// configuration can choose from (the configuration keeps the index into
    /// <see cref="Timezones"/>).
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime Now { get; }

        ReadOnlyCollection<TimeZoneInfo> Timezones { get; }

        /// <summary>
        /// Whether a core without a configured time zone runs on UTC (rather than the machine's
        /// local time).
        /// </summary>
        bool DefaultToUtc { get; }

        /// <summary>
        /// The IANA name of each time zone that has one.
        /// </summary>
        IReadOnlyDictionary<TimeZoneInfo, string> IanaIds { get; }

        /// <summary>
        /// The time zone at the index; for an index outside <see cref="Timezones"/> the default
        /// (UTC or the local zone, see <see cref="DefaultToUtc"/>).
        /// </summary>
        TimeZoneInfo GetTimeZoneInfo(int index);
    }
}

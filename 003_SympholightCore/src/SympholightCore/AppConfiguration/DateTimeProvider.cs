using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;

namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// The core's clock: the time of the time zone the configuration names by index
    /// (TimezoneIndex), read on every call; without one, UTC or the machine's local time.
    /// </summary>
    public sealed class DateTimeProvider : IDateTimeProvider
    {
        private readonly ISympholightConfigurationInternal configuration;

        public DateTimeProvider(ISympholightConfigurationInternal configuration)
            : this(configuration, false)
        {
        }

        public DateTimeProvider(ISympholightConfigurationInternal configuration, bool defaultToUtc)
        {
            this.configuration = configuration;
            DefaultToUtc = defaultToUtc;
            Timezones = TimeZoneInfo.GetSystemTimeZones();
            // the zone ids are IANA names where the system keeps them so (Unix)
            IanaIds = Timezones.Where(t => t.Id.Contains("/") || t.Id == "UTC").ToDictionary(t => t, t => t.Id);
        }

        public DateTime Now => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, GetTimeZoneInfo(this.configuration.TimezoneIndex));

        public ReadOnlyCollection<TimeZoneInfo> Timezones { get; }

        public bool DefaultToUtc { get; }

        public IReadOnlyDictionary<TimeZoneInfo, string> IanaIds { get; }

        public TimeZoneInfo GetTimeZoneInfo(int index)
        {
            if (index >= 0 && index < Timezones.Count)
            {
                return Timezones[index];
            }

            return DefaultToUtc ? TimeZoneInfo.Utc : TimeZoneInfo.Local;
        }
    }
}

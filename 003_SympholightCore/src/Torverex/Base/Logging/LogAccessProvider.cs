using System;
using System.Collections.Generic;
using System.Linq;
using log4net.Appender;
using log4net.Core;
using Torverex.Contracts.Internal.Logging;
using Torverex.Contracts.Logging;

namespace Torverex.Base.Logging
{
    /// <summary>
    /// An appender that keeps the latest <see cref="MaxLogEntriesCount"/> log entries in memory,
    /// for the web API and the program's log views.
    /// </summary>
    public sealed class LogAccessProvider : AppenderSkeleton, ILogAccessProviderInternal
    {
        private readonly LinkedList<ILogEntry> entries = new LinkedList<ILogEntry>();

        public LogAccessProvider()
        {
            Name = nameof(LogAccessProvider);
        }

        public int MaxLogEntriesCount => 1000;

        public IReadOnlyList<ILogEntry> GetEvents()
        {
            lock (this.entries)
            {
                return this.entries.ToList();
            }
        }

        public IReadOnlyList<ILogEntry> GetEvents(LogSeverityFilter filter)
        {
            if (filter == 0)
            {
                return GetEvents();
            }

            lock (this.entries)
            {
                return this.entries.Where(e => ((int)filter & (1 << (int)e.Severity)) != 0).ToList();
            }
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            var entry = new Entry
            {
                Severity = ToSeverity(loggingEvent.Level),
                TimeStamp = loggingEvent.TimeStamp,
                Context = loggingEvent.LoggerName,
                Message = loggingEvent.ExceptionObject == null ? loggingEvent.RenderedMessage : loggingEvent.RenderedMessage + Environment.NewLine + loggingEvent.ExceptionObject,
                Notify = loggingEvent.Level >= Level.Warn,
            };
            lock (this.entries)
            {
                this.entries.AddLast(entry);
                if (this.entries.Count > MaxLogEntriesCount)
                {
                    this.entries.RemoveFirst();
                }
            }
        }

        private static LogSeverity ToSeverity(Level level)
        {
            if (level >= Level.Fatal)
            {
                return LogSeverity.Fatal;
            }

            if (level >= Level.Error)
            {
                return LogSeverity.Error;
            }

            if (level >= Level.Warn)
            {
                return LogSeverity.Warning;
            }

            return level >= Level.Info ? LogSeverity.Info : LogSeverity.Debug;
        }

        private sealed class Entry : ILogEntry
        {
            public LogSeverity Severity { get; set; }

            public DateTime TimeStamp { get; set; }

            public string Context { get; set; }

            public string Message { get; set; }

            public bool Notify { get; set; }
        }
    }
}

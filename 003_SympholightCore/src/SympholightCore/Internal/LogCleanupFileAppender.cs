/*
 * A rolling log file appender that drops events below Info unless the configuration enables debug
 * logging to file. After each single or batch append, at most once per day, it deletes top-level
 * *.log files in the log directory that are older than the configured maximum age.
 */
using System;
using System.IO;
using log4net.Appender;
using log4net.Core;
using Torverex.Contracts.Internal;

namespace SympholightCore.Internal
{
    internal sealed class LogCleanupFileAppender : RollingFileAppender
    {
        private readonly string logDirectory;
        private readonly ISympholightConfigurationInternal configuration;
        /// <summary>
        /// Starts at yesterday so the first append of the session triggers a cleanup.
        /// </summary>
        private DateTime lastCleanup = DateTime.Today.AddDays(-1.0);

        public LogCleanupFileAppender(string directory, ISympholightConfigurationInternal config)
        {
            logDirectory = directory;
            configuration = config;
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            if (!configuration.LogDebugToFile && loggingEvent.Level.Value < Level.Info.Value)
                return;
            base.Append(loggingEvent);
            DeleteOldLogFiles();
        }

        protected override void Append(LoggingEvent[] loggingEvents)
        {
            // Builds a filtered copy of the batch. If every event is below Info, an empty array is
            // passed on.
            if (!configuration.LogDebugToFile && loggingEvents != null && loggingEvents.Length > 0)
            {
                var minLevel = Level.Info.Value;
                var loggingEventList = new System.Collections.Generic.List<LoggingEvent>(loggingEvents.Length);
                for (var i = 0; i < loggingEvents.Length; i++)
                {
                    if (loggingEvents[i].Level.Value >= minLevel)
                        loggingEventList.Add(loggingEvents[i]);
                }
                base.Append(loggingEventList.ToArray());
            }
            else
            {
                base.Append(loggingEvents);
            }

            DeleteOldLogFiles();
        }

        private void DeleteOldLogFiles()
        {
            var dateTime = DateTime.Today;
            // Compares only the day of the month, so the cleanup runs on the first append after
            // the calendar day changes.
            if (dateTime.Day == lastCleanup.Day)
                return;
            lastCleanup = dateTime;
            try
            {
                var files = new DirectoryInfo(logDirectory).GetFiles("*.log", SearchOption.TopDirectoryOnly);
                // The cutoff is midnight today minus the age in days: on the 10th with an age of
                // 7, files last written before the 3rd are deleted.
                var dateTime2 = dateTime.AddDays(-configuration.MaximumLogFileAge);
                for (var i = 0; i < files.Length; i++)
                {
                    if (files[i].LastWriteTime < dateTime2)
                        files[i].Delete();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

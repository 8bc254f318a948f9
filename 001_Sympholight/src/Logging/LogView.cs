using System;
using System.Windows;
using System.Windows.Controls;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Torverex.Contracts.Providers;

namespace Sympholight.Logging
{
    /// <summary>
    /// The log tab: while it is loaded it listens to the program's log and appends each line
    /// (time, level, logger, message) to its list; with a day log it also counts the lines per level.
    /// With the core's log access provider, the entries it kept are listed first.
    /// </summary>
    public sealed class LogView : UserControl
    {
        private const int MaxLines = 5000;

        private readonly DayLog _dayLog;
        private readonly ListBox _lines = new ListBox();
        private readonly LogViewAppender _appender;

        public LogView()
            : this(null)
        {
        }

        public LogView(DayLog dayLog)
        {
            _dayLog = dayLog;
            _appender = new LogViewAppender(this);
            Content = _lines;
            Loaded += (s, e) => Attach();
            Unloaded += (s, e) => Detach();
        }

        public ILogAccessProvider LogAccessProvider { get; set; }

        private void Attach()
        {
            if (LogAccessProvider != null && _lines.Items.Count == 0)
            {
                foreach (var entry in LogAccessProvider.GetEvents())
                {
                    _lines.Items.Add(string.Format("{0:HH:mm:ss.fff} {1} {2}: {3}", entry.TimeStamp, entry.Severity, entry.Context, entry.Message));
                }
            }

            var hierarchy = LogManager.GetRepository() as Hierarchy;
            if (hierarchy != null && hierarchy.Root.GetAppender(_appender.Name) == null)
            {
                hierarchy.Root.AddAppender(_appender);
            }
        }

        private void Detach()
        {
            (LogManager.GetRepository() as Hierarchy)?.Root.RemoveAppender(_appender);
        }

        private void Append(LoggingEvent loggingEvent)
        {
            string line = string.Format("{0:HH:mm:ss.fff} {1} {2}: {3}", loggingEvent.TimeStamp, loggingEvent.Level, loggingEvent.LoggerName, loggingEvent.RenderedMessage);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _dayLog?.Count(loggingEvent.Level, loggingEvent.TimeStamp);
                _lines.Items.Add(line);
                if (_lines.Items.Count > MaxLines)
                {
                    _lines.Items.RemoveAt(0);
                }
            }));
        }

        private sealed class LogViewAppender : AppenderSkeleton
        {
            private readonly LogView _view;

            public LogViewAppender(LogView view)
            {
                _view = view;
                Name = "LogView" + view.GetHashCode();
            }

            protected override void Append(LoggingEvent loggingEvent)
            {
                _view.Append(loggingEvent);
            }
        }
    }
}

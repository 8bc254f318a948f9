using System;
using log4net.Appender;
using log4net.Core;
using Sympholight.Logging.ToastMessages;

namespace Sympholight.Logging
{
    /// <summary>
    /// Appender of the notifier hierarchy: turns each logged event into a toast notification,
    /// Error and worse as an error, Warn as a warning, anything else as information.
    /// </summary>
    public sealed class ToastEventAppender : AppenderSkeleton
    {
        /// <summary>
        /// Raised for every notification, on the thread that logged it.
        /// </summary>
        public event EventHandler<ToastEventArgs> ToastRaised;

        protected override void Append(LoggingEvent loggingEvent)
        {
            var type = loggingEvent.Level >= Level.Error ? NotificationType.Error
                : loggingEvent.Level >= Level.Warn ? NotificationType.Warning
                : NotificationType.Information;
            ToastRaised?.Invoke(this, new ToastEventArgs(type, loggingEvent.RenderedMessage));
        }
    }
}

using System;
using Sympholight.Logging.ToastMessages;

namespace Sympholight.Logging
{
    /// <summary>
    /// A toast notification: its severity and its text.
    /// </summary>
    public sealed class ToastEventArgs : EventArgs
    {
        public ToastEventArgs(NotificationType type, string message)
        {
            Type = type;
            Message = message;
        }

        public NotificationType Type { get; }

        public string Message { get; }
    }
}

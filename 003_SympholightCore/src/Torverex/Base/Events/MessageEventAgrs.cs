using System;

namespace Torverex.Base.Events
{
    /// <summary>
    /// Carries a message, e.g. the reason of a failure.
    /// </summary>
    public class MessageEventAgrs : EventArgs
    {
        public MessageEventAgrs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

/*
 * The three severity levels a notification can carry: information, warning or error.
 */
namespace Sympholight.Logging.ToastMessages
{
    public enum NotificationType
    {
        Information,

        Warning,

        Error,
    }
}

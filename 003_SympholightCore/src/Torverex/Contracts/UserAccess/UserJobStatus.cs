namespace Torverex.Contracts.UserAccess
{
    /// <summary>
    /// The state of a user job as clients see it.
    /// </summary>
    public enum UserJobStatus
    {
        Pending,
        Running,
        Completed,
        Failed,
        Cancelled,
    }
}

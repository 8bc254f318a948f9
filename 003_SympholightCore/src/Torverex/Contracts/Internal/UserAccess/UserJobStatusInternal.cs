namespace Torverex.Contracts.Internal.UserAccess
{
    /// <summary>
    /// The state of a user job.
    /// </summary>
    public enum UserJobStatusInternal
    {
        Pending,
        Running,
        Completed,
        Failed,
        Cancelled,
    }
}

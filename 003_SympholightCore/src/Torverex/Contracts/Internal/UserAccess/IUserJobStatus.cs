namespace Torverex.Contracts.Internal.UserAccess
{
    /// <summary>
    /// A snapshot of a user job.
    /// </summary>
    public interface IUserJobStatus
    {
        int JobId { get; }

        UserJobTypeInternal Type { get; }

        UserJobStatusInternal Status { get; }

        /// <summary>
        /// From 0 to 1.
        /// </summary>
        double Progress { get; }

        IUserJobResult JobResult { get; }
    }
}

using System.Threading;

namespace Torverex.Contracts.Internal.UserAccess
{
    /// <summary>
    /// A long running task started by a user, run by <see cref="IUserJobs"/>.
    /// </summary>
    public interface IUserJob
    {
        /// <summary>
        /// The job's id, given when it is added.
        /// </summary>
        int Key { get; set; }

        IUserJobStatus Status { get; }

        /// <summary>
        /// Does the work; returns when it is done, has failed or is cancelled.
        /// </summary>
        void Run(CancellationToken cancellationToken);
    }
}

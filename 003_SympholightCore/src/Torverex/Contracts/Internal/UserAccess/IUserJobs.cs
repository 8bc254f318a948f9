using System.Collections.Generic;

namespace Torverex.Contracts.Internal.UserAccess
{
    /// <summary>
    /// The user jobs of this instance.
    /// </summary>
    public interface IUserJobs
    {
        IEnumerable<IUserJobStatus> GetJobStatus();

        bool GetJobStatus(int jobId, out IUserJobStatus status);

        /// <summary>
        /// Gives the job its key and starts it.
        /// </summary>
        void AddJob(IUserJob job);

        void CancelJob(int jobId);
    }
}

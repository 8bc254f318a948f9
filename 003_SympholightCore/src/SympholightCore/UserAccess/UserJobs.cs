using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torverex.Contracts.Internal.UserAccess;

namespace SympholightCore.UserAccess
{
	/// <summary>
	/// Runs the user jobs, each on a worker thread as soon as it is added, and keeps them (with
	/// their last state) for the lifetime of the program.
	/// </summary>
	public sealed class UserJobs : IUserJobs
	{
		private readonly object m_lock = new object();
		private readonly Dictionary<int, KeyValuePair<IUserJob, CancellationTokenSource>> m_jobs = new Dictionary<int, KeyValuePair<IUserJob, CancellationTokenSource>>();
		private int m_lastKey;

		public IEnumerable<IUserJobStatus> GetJobStatus()
		{
			lock (m_lock)
			{
				return m_jobs.Values.Select(job => job.Key.Status).ToArray();
			}
		}

		public bool GetJobStatus(int jobId, out IUserJobStatus status)
		{
			lock (m_lock)
			{
				status = m_jobs.TryGetValue(jobId, out var job) ? job.Key.Status : null;
				return status != null;
			}
		}

		public void AddJob(IUserJob job)
		{
			var cancellation = new CancellationTokenSource();
			lock (m_lock)
			{
				job.Key = ++m_lastKey;
				m_jobs.Add(job.Key, new KeyValuePair<IUserJob, CancellationTokenSource>(job, cancellation));
			}

			Task.Run(() => job.Run(cancellation.Token));
		}

		public void CancelJob(int jobId)
		{
			lock (m_lock)
			{
				if (m_jobs.TryGetValue(jobId, out var job))
				{
					job.Value.Cancel();
				}
			}
		}
	}
}

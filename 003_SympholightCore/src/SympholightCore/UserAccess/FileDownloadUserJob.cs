using System;
using System.Net;
using System.Threading;
using Torverex.Contracts.Internal.UserAccess;

namespace SympholightCore.UserAccess
{
	/// <summary>
	/// Downloads a file (a URL, or a path of this machine) to a file of the user storage.
	/// </summary>
	public sealed class FileDownloadUserJob : IUserJob, IUserJobStatus, IUserJobResult
	{
		private readonly Uri m_source;
		private readonly string m_destinationPath;
		private volatile UserJobStatusInternal m_status = UserJobStatusInternal.Pending;
		private double m_progress;
		private string m_message = string.Empty;

		public FileDownloadUserJob(Uri source, string destinationPath)
		{
			m_source = source ?? throw new ArgumentNullException(nameof(source));
			m_destinationPath = destinationPath ?? throw new ArgumentNullException(nameof(destinationPath));
		}

		public int Key { get; set; }

		public IUserJobStatus Status => this;

		int IUserJobStatus.JobId => Key;

		UserJobTypeInternal IUserJobStatus.Type => UserJobTypeInternal.FileDownload;

		UserJobStatusInternal IUserJobStatus.Status => m_status;

		double IUserJobStatus.Progress => Volatile.Read(ref m_progress);

		IUserJobResult IUserJobStatus.JobResult => this;

		string IUserJobResult.Message => m_message;

		public void Run(CancellationToken cancellationToken)
		{
			m_status = UserJobStatusInternal.Running;
			using (var client = new WebClient())
			using (cancellationToken.Register(client.CancelAsync))
			{
				client.DownloadProgressChanged += (sender, e) => Volatile.Write(ref m_progress, e.TotalBytesToReceive > 0 ? (double)e.BytesReceived / e.TotalBytesToReceive : 0);
				try
				{
					client.DownloadFileTaskAsync(m_source, m_destinationPath).GetAwaiter().GetResult();
					Volatile.Write(ref m_progress, 1);
					m_status = UserJobStatusInternal.Completed;
				}
				catch (WebException exception) when (exception.Status == WebExceptionStatus.RequestCanceled)
				{
					m_status = UserJobStatusInternal.Cancelled;
				}
				catch (Exception exception)
				{
					m_message = exception.Message;
					m_status = UserJobStatusInternal.Failed;
				}
			}
		}
	}
}

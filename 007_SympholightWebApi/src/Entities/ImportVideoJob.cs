/*
 * Adapts an internal user job status into the import job shape the API returns; each property
 * reads the wrapped status on access, so polling shows current progress.
 */
using System;
using Torverex.Contracts.Internal.UserAccess;
using Torverex.Contracts.UserAccess;

namespace SympholightWebApi.Entities;

public class ImportVideoJob
{
	private readonly IUserJobStatus _importVideoJob;

	public string ErrorMessage => _importVideoJob.JobResult.Message;

	public int JobId => _importVideoJob.JobId;

	public double Progress => _importVideoJob.Progress;

	/// <summary>
	/// Converts the internal status through the ToUserJobStatus extension into the public
	/// UserJobStatus type.
	/// </summary>
	public UserJobStatus Status => _importVideoJob.Status.ToUserJobStatus();

	public ImportVideoJob(IUserJobStatus importVideoJob)
	{
		if (importVideoJob == null)
		{
			throw new ArgumentNullException(A.ADJ.E(3090));
		}
		_importVideoJob = importVideoJob;
	}
}

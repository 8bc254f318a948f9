/*
 * Adapts an internal user job status into the download job shape the API returns; each property
 * reads the wrapped status on access, so repeated reads show current progress.
 */
using System;
using Torverex.Contracts.Internal.UserAccess;
using Torverex.Contracts.UserAccess;

namespace SympholightWebApi.Entities;

public class FileDownloadJob
{
	private readonly IUserJobStatus _userJobStatus;

	public int Id => _userJobStatus.JobId;

	/// <summary>
	/// Converts the internal status through the ToUserJobStatus extension into the public
	/// UserJobStatus type.
	/// </summary>
	public UserJobStatus Status => _userJobStatus.Status.ToUserJobStatus();

	public double Progress => _userJobStatus.Progress;

	public string ErrorMessage => _userJobStatus.JobResult.Message;

	public FileDownloadJob(IUserJobStatus userJobStatus)
	{
		if (userJobStatus == null)
		{
			throw new ArgumentNullException(A.ADJ.E(3063));
		}
		_userJobStatus = userJobStatus;
	}
}

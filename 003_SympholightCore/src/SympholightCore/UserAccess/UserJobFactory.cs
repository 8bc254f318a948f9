using System;
using Torverex.Contracts.Internal.UserAccess;

namespace SympholightCore.UserAccess
{
	public sealed class UserJobFactory : IUserJobFactory
	{
		public IUserJob GetFileDownloadJob(Uri source, string destinationPath, UserJobCreatorInternal creator)
		{
			return new FileDownloadUserJob(source, destinationPath);
		}
	}
}

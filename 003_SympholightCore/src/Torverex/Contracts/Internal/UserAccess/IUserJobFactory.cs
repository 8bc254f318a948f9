using System;

namespace Torverex.Contracts.Internal.UserAccess
{
    public interface IUserJobFactory
    {
        /// <summary>
        /// A job that downloads the source to the destination file.
        /// </summary>
        IUserJob GetFileDownloadJob(Uri source, string destinationPath, UserJobCreatorInternal creator);
    }
}

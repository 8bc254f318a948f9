namespace Torverex.Contracts.Internal.UserAccess
{
    public enum UserJobTypeInternal
    {
        FileDownload,
        ImportVideo,
    }
}

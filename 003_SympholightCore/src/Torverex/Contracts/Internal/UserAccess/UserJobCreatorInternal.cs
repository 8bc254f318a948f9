namespace Torverex.Contracts.Internal.UserAccess
{
    /// <summary>
    /// Who started a user job.
    /// </summary>
    public enum UserJobCreatorInternal
    {
        User,
        WebApi,
    }
}

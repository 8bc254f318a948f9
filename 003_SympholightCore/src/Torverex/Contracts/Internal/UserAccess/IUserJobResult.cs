namespace Torverex.Contracts.Internal.UserAccess
{
    public interface IUserJobResult
    {
        /// <summary>
        /// Why the job failed; empty otherwise.
        /// </summary>
        string Message { get; }
    }
}

namespace Torverex.Contracts.Internal.Content
{
    /// <summary>
    /// The import of a video into the media library, run as a user job.
    /// </summary>
    public interface IImportVideoJob
    {
        /// <summary>
        /// The id of its user job.
        /// </summary>
        int JobId { get; }

        void Start();
    }
}

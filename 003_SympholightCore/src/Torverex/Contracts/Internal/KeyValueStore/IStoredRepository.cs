namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// A repository whose entries the data store keeps.
    /// </summary>
    public interface IStoredRepository
    {
        /// <summary>
        /// Writes every entry through the accessor.
        /// </summary>
        void ReportAll(IStoredRepositoryAccessor accessor);
    }
}

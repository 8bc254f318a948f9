namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// The data store as the stored repositories write to it.
    /// </summary>
    public interface IStoredRepositoryAccessor
    {
    }
}

namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// Values of the new engine's key-value store.
    /// </summary>
    public interface IKeyValueStoreAccessor<T>
    {
        /// <summary>
        /// Writes the pending values to the store.
        /// </summary>
        void Save();
    }
}

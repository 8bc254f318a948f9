namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// The repositories the new engine's database stores.
    /// </summary>
    public interface IRepositoryContainer
    {
        /// <summary>
        /// Every repository writes all its entries to the store.
        /// </summary>
        void ReportAllRepositories();
    }
}

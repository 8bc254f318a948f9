namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// The configuration of one render engine, kept in the data store.
    /// </summary>
    public interface IEngineConfiguration
    {
        /// <summary>
        /// Brings the configuration in line with the data store.
        /// </summary>
        void Synchronize();
    }
}

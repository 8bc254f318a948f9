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

        /// <summary>
        /// Reads a setting (one of <see cref="EngineConfigurationProperties"/>) at its three levels:
        /// the engine instance's own value, the value for all engines and the built-in default. A
        /// level that holds no value leaves its argument as it is.
        /// </summary>
        void GetPropertyValues<T>(string propertyIdentifier, ref T instanceValue, ref T globalValue, ref T defaultValue);

        /// <summary>
        /// Writes a setting for this engine instance, or for all engines when
        /// <paramref name="global"/> is true.
        /// </summary>
        void SetProperty<T>(string propertyIdentifier, T value, bool global);
    }
}

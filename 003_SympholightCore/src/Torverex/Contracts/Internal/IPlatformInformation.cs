namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// What the start knows about the machine it runs on.
    /// </summary>
    public interface IPlatformInformation
    {
        SympholightHardwareBase HardwareBase { get; }

        string LogDirectory { get; }

        /// <summary>
        /// The file the configuration is written to on shutdown.
        /// </summary>
        string ConfigurationPath { get; }
    }
}

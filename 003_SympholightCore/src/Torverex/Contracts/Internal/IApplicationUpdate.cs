namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Updates the program through its frontend.
    /// </summary>
    public interface IApplicationUpdate
    {
        /// <summary>
        /// True when an update was found, prepared and started (the program then shuts down).
        /// </summary>
        bool CheckForAndPerformUpdate();

        bool IsUpdateAvailable();
    }
}

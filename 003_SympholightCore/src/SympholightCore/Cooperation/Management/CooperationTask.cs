namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Defines all cooperation tasks
    /// </summary>
    public enum CooperationTask
    {
        /// <summary>
        /// Synchronization of the clock
        /// </summary>
        TimeSynchronization,

        /// <summary>
        /// Synchronization of data
        /// </summary>
        DataSynchronization,

        /// <summary>
        /// Management of cooperation
        /// </summary>
        CooperationManagement
    }
}

namespace SympholightCore.Backup
{
    /// <summary>
    /// Enumeration describing the status of backup systems
    /// </summary>
    public enum BackupStatus
    {
        /// <summary>
        /// Backup system is disabled
        /// </summary>
        Disabled,
        /// <summary>
        /// Connecting
        /// </summary>
        Connecting,
        /// <summary>
        /// Connected
        /// </summary>
        Connected,
        /// <summary>
        /// Upload pending
        /// </summary>
        UploadPending,
        /// <summary>
        /// Uploading the showfile to the backup system
        /// </summary>
        Uploading,
        /// <summary>
        /// Error in communication with backup system
        /// </summary>
        Error,
        /// <summary>
        /// Timeout!
        /// </summary>
        Timeout,
        /// <summary>
        /// Host activity is backing up
        /// </summary>
        Backup
    }
}

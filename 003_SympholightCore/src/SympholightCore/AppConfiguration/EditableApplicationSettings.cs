namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Keys of the settings the core keeps outside its configuration file.
    /// </summary>
    public static class EditableApplicationSettings
    {
        /// <summary>
        /// The persistent id of this instance (the file holding it has this name).
        /// </summary>
        public const string KeyInstanceId = "InstanceId";
    }
}

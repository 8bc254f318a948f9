namespace SympholightCore.Arrangement
{
    /// <summary>
    /// Describes what do with a patch that already exists.
    /// </summary>
    public enum PatchImportAction
    {
        /// <summary>
        /// Merges the DMX channels of the patch.
        /// </summary>
        Merge,

        /// <summary>
        /// Replaces the existing patch.
        /// </summary>
        Replace,

        /// <summary>
        /// Rename the patch that will be imported. The old patch will remain unchanged.
        /// </summary>
        Rename,

        /// <summary>
        /// No choice has been made yet.
        /// </summary>
        Unknown
    }
}

namespace Sympholight.Common.Utils
{
    /// <summary>
    /// Where the resources built into the authoring tool's assembly are found.
    /// </summary>
    internal static class SymphonyOldGlobalization
    {
        /// <summary>
        /// The pack URI of the assembly's own resources; a resource's path follows it.
        /// </summary>
        internal const string SympholightEmbeddedResourcePrefix = "pack://application:,,,/Sympholight;component/";
    }
}

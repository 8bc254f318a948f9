namespace SympholightCore.Workflow.Blocks.Devices.Common
{
    /// <summary>
    /// Texts of the device blocks. Their resource table is not part of this source tree, so each text
    /// is its key.
    /// </summary>
    internal static class Locale
    {
        public static readonly string WORKFLOW_NULL_DEVICES_MANAGER = nameof(WORKFLOW_NULL_DEVICES_MANAGER);
        public static readonly string NULL_DESIGN_TIME_BLOCK = nameof(NULL_DESIGN_TIME_BLOCK);
        public static readonly string WORKFLOW_NULL_DEVICE_REPOSITORY = nameof(WORKFLOW_NULL_DEVICE_REPOSITORY);
        public static readonly string VALUE = nameof(VALUE);
        public static readonly string EVALUE = nameof(EVALUE);
        public static readonly string START = nameof(START);
        public static readonly string ANALOG = nameof(ANALOG);
        public static readonly string DIGITAL = nameof(DIGITAL);
    }
}

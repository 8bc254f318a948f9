namespace SympholightCore.Workflow.Blocks
{
    /// <summary>
    /// Messages the workflow blocks log or throw.
    /// </summary>
    internal static class LocalizedMessages
    {
        public const string MultiplyOperationCountError = "The operation list of the multiply block does not match its operators.";

        /// <summary>The level names the logger block finds in its level text: the LogLevel names.</summary>
        public static readonly string DebugText = Data.LogLevel.Debug.ToString();
        public static readonly string MessageText = Data.LogLevel.Message.ToString();
        public static readonly string WarningText = Data.LogLevel.Warning.ToString();
        public static readonly string ErrorText = Data.LogLevel.Error.ToString();
    }
}

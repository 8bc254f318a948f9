namespace SympholightCore.Workflow.Blocks
{
    /// <summary>
    /// Messages the workflow blocks log or throw.
    /// </summary>
    internal static class LocalizedMessages
    {
        public const string MultiplyOperationCountError = "The operation list of the multiply block does not match its operators.";
    }
}

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Texts of the DALI blocks. Their resource table is not part of this source tree, so each text
    /// is its key.
    /// </summary>
    internal static class DaliResources
    {
        public static readonly string ExceptionParameterMustBeSpecified = nameof(ExceptionParameterMustBeSpecified);
    }
}

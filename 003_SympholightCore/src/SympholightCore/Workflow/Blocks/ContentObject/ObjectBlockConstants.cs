namespace SympholightCore.Workflow.Blocks.ContentObject
{
    /// <summary>
    /// Names of the ports of the content object output block.
    /// </summary>
    internal static class ObjectBlockConstants
    {
        /// <summary>
        /// The data port that carries the value read from the content object property.
        /// </summary>
        public const string InputValuePortName = "Value";
    }
}

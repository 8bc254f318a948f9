namespace SympholightCore.Localization.Engine
{
    /// <summary>
    /// Descriptions of the workflow blocks shown in the designer's block tree (resource keys).
    /// </summary>
    internal static class BlockDescriptions
    {
        public const string CUSTOM_EXPRESSION = "CUSTOM_EXPRESSION_DESC";
    }
}

namespace SympholightCore.Localization.Engine
{
    /// <summary>
    /// Names of the workflow blocks as the designer's block tree shows them (resource keys, like the
    /// IDOS_ keys of the other block factories).
    /// </summary>
    internal static class BlockNames
    {
        public const string CUSTOM_EXPRESSION = "CUSTOM_EXPRESSION";
    }
}

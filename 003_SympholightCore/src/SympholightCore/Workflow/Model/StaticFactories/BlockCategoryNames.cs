namespace SympholightCore.Workflow.Model.StaticFactories
{
    /// <summary>
    /// Categories under which block factories and block properties are listed in the designer.
    /// </summary>
    internal static class BlockCategoryNames
    {
        public const string General = "General";
        public const string Math = "Math";
    }
}

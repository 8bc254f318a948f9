namespace SympholightCore
{
    /// <summary>
    /// Texts of the core's workflow blocks. The product's text table is not in this tree: each
    /// text gives back its own key, as the other missing text tables do.
    /// </summary>
    internal static class SympholightCoreResources
    {
        internal static string InvalidOperation => nameof(InvalidOperation);
    }
}

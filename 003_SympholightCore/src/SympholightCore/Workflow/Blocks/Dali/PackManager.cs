namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// The text pack of the DALI blocks' property names and descriptions. The product's text packs
    /// are not in this tree, so a token is the key it is asked for, as the device blocks' Locale
    /// gives back its keys.
    /// </summary>
    internal static class PackManager
    {
        public static string GetStringToken(string key)
        {
            return key;
        }
    }
}

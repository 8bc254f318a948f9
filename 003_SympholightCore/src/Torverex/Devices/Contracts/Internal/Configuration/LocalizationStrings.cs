namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Lookup of the localized texts by key. The table of texts is not part of this source tree, so a
    /// lookup gives back the name of the key it was asked for.
    /// </summary>
    public static class LocalizationStrings
    {
        public static string GetLocalizedString(LocalizationKeys key)
        {
            return key.ToString();
        }
    }
}

using System.Globalization;

namespace A
{
    /// <summary>
    /// Lookup of the assembly's hidden strings. Their table is not part of this source tree, so a
    /// lookup gives back the number it was asked for, as text.
    /// </summary>
    internal static class EncryptedStrings
    {
        internal static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}

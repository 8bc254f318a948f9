using System.Globalization;

namespace A
{
    /// <summary>
    /// Lookup of the assembly's hidden strings kept in a string table. The table is not part of
    /// this source tree, so a lookup gives back the number it was asked for, as text.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int address)
        {
            return address.ToString(CultureInfo.InvariantCulture);
        }
    }
}

using System.Globalization;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// Lookup of the protected (hidden) strings. Their table is not part of this source tree, so a
    /// lookup gives back the number it was asked for, as text.
    /// </summary>
    internal static class ProtectedStrings
    {
        internal static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace Sympholight
{
    /// <summary>
    /// Texts named by a "#key": the tool's string resource of that key, or the key itself when
    /// the resources hold none.
    /// </summary>
    internal static class Loc
    {
        public static string Get(string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;
            string name = key.TrimStart('#');
            return Strings.ResourceManager.GetString(name, Strings.Culture) ?? key;
        }
    }
}

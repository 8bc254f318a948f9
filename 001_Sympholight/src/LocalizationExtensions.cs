namespace Sympholight
{
    /// <summary>
    /// Looks texts up in the tool's string resources.
    /// </summary>
    public static class LocalizationExtensions
    {
        /// <summary>
        /// The localized resource of that name, or the text itself when the resources hold none.
        /// </summary>
        public static string Localize(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return Strings.ResourceManager.GetString(text, Strings.Culture) ?? text;
        }
    }
}

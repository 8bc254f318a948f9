namespace Sympholight.ContentTab
{
    /// <summary>
    /// The Content tab's texts by key and resource set, as its commands ask for them; the .resx with
    /// the texts is not in this tree.
    /// </summary>
    public static class Languages
    {
        /// <summary>The resource set of the Content tab's user interface texts.</summary>
        public const string SYMPHOLIGHT_CONTENT_UI = "Sympholight.ContentTab.SympholightContentUi";

        public static string GetMessage(string key, string resourceSet)
        {
            return new global::System.Resources.ResourceManager(resourceSet, typeof(Languages).Assembly).GetString(key);
        }
    }
}

namespace Torverex.Sympholight.Resources.Strings
{
    /// <summary>
    /// Texts of the main window. The product's resource texts are not in this tree: each entry gives
    /// back its own key, as the other text tables of this tree do.
    /// </summary>
    internal static class MainWindow
    {
        /// <summary>The entry of the add-to-group menu when the layout has no named group.</summary>
        public static string MainGroupEntry
        {
            get { return nameof(MainGroupEntry); }
        }
    }
}

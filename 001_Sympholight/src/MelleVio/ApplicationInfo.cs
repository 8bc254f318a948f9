namespace MelleVio
{
    /// <summary>
    /// The product name shown in the script editor's message and window titles.
    /// </summary>
    public static class ApplicationInfo
    {
        public const string ProductName = "Sympholight";
    }
}

namespace SympholightCore
{
    /// <summary>
    /// Names of the program's loggers.
    /// </summary>
    public static class LogRoot
    {
        public const string Thumbnails = "Thumbnails";
    }
}

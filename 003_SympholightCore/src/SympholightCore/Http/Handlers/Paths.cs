namespace SympholightCore.Http.Handlers
{
    /// <summary>
    /// Names the media upload handler stores an uploaded show under: the shows folder (as the
    /// instance names it under the user storage) and the file name of a show sent without one (as
    /// the media library handler names it).
    /// </summary>
    internal static class Paths
    {
        public const string Shows = "Shows";

        public const string DefaultShow = "Default.symml";
    }
}

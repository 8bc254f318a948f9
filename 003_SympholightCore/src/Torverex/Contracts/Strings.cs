namespace Torverex.Contracts
{
    /// <summary>
    /// Names shared by the program's parts.
    /// </summary>
    public static class Strings
    {
        public static class Settings
        {
            /// <summary>
            /// The file name of the core's configuration (<c>SympholightConfiguration</c> as XML).
            /// </summary>
            public const string File = "SympholightConfiguration.xml";
        }
    }
}

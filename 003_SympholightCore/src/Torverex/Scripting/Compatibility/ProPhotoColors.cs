namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// Named ProPhoto colours.
    /// </summary>
    public static class ProPhotoColors
    {
        public static readonly ProPhotoColor Black = new ProPhotoColor(0f, 0f, 0f, 1f);

        public static readonly ProPhotoColor White = new ProPhotoColor(1f, 1f, 1f, 1f);
    }
}

namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a video of the media library.
    /// </summary>
    public static class MediaVideoProperty
    {
        public static readonly ContentObjectPropertyType Type = new MediaVideoPropertyType("MediaVideo");
    }
}

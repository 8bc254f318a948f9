namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of an image of the media library.
    /// </summary>
    public static class MediaImageProperty
    {
        public static readonly ContentObjectPropertyType Type = new MediaImagePropertyType("MediaImage");
    }
}

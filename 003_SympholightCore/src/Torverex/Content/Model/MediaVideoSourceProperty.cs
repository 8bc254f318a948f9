namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a live video source (a capture device).
    /// </summary>
    public static class MediaVideoSourceProperty
    {
        public static readonly ContentObjectPropertyType Type = new MediaVideoSourcePropertyType("MediaVideoSource");
    }
}

using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a property holding an image of the media library.
    /// </summary>
    public class MediaImagePropertyDescriptor : ContentObjectPropertyDescriptor<IMediaLibraryImageItemInternal, IMediaLibraryImageItemInternal>
    {
        public MediaImagePropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access, IMediaLibraryImageItemInternal initialValue, string description, string category = null)
            : base(identifier, displayName, access, (MediaImagePropertyType)MediaImageProperty.Type, initialValue, description, category)
        {
        }
    }
}

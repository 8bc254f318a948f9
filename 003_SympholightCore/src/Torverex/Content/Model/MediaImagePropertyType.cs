using System;
using System.Globalization;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The type of a property holding an image of the media library. The file holds the image's
    /// ID; reading it needs the <see cref="MediaManager"/>, which the program sets at start.
    /// </summary>
    public class MediaImagePropertyType : ContentObjectPropertyType<IMediaLibraryImageItemInternal, IMediaLibraryImageItemInternal>
    {
        public MediaImagePropertyType(string name)
            : base(name)
        {
        }

        public MediaManager MediaManager { get; set; }

        public override IMediaLibraryImageItemInternal ToRuntimeValue(IMediaLibraryImageItemInternal value, RuntimeContent content)
        {
            return value;
        }

        public override bool SaveValue(IMediaLibraryImageItemInternal value, IPersistentContentObjectProperty target)
        {
            target.Value = value == null ? null : value.Id.ToString("D", CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// An ID that is not a medium of the library reads as no image.
        /// </summary>
        public override bool LoadValue(IPersistentContentObjectProperty source, out IMediaLibraryImageItemInternal value, out bool pending)
        {
            value = null;
            pending = false;
            if (string.IsNullOrEmpty(source.Value))
            {
                return true;
            }

            Guid id;
            if (!Guid.TryParse(source.Value, out id))
            {
                return false;
            }
            value = MediaManager == null ? null : MediaManager.FindById(id) as IMediaLibraryImageItemInternal;
            return true;
        }
    }
}

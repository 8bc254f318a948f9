using System;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.MediaLibrary
{
    /// <summary>
    /// An image of the media library. The paths are relative to the library's root.
    /// </summary>
    [Serializable]
    public class MediaLibraryImageItem : MediaLibraryItem, IMediaLibraryImageItemInternal
    {
        [XmlAttribute]
        public int Width { get; set; }

        [XmlAttribute]
        public int Height { get; set; }

        [XmlAttribute]
        public string OriginalFilePath { get; set; }

        [XmlAttribute]
        public string ThumbnailPath { get; set; }

        [XmlAttribute]
        public string TranscodedFilePath { get; set; }

        [XmlAttribute]
        public string Hash { get; set; }
    }
}

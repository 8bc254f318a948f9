using System;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.MediaLibrary
{
    /// <summary>
    /// A video of the media library.
    /// </summary>
    [Serializable]
    public class MediaLibraryVideoItem : MediaLibraryImageItem, IMediaLibraryVideoItemInternal
    {
        [XmlAttribute]
        public int EncodedWidth { get; set; }

        [XmlAttribute]
        public int EncodedHeight { get; set; }

        /// <summary>
        /// The length in seconds.
        /// </summary>
        [XmlAttribute]
        public double Duration { get; set; }

        [XmlAttribute]
        public double Framerate { get; set; }
    }
}

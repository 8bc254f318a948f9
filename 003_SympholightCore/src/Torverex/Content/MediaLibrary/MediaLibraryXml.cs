using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.MediaLibrary
{
    /// <summary>
    /// The media library as its file holds it: the items at its top, each with its children.
    /// </summary>
    [Serializable]
    [XmlRoot("MediaLibrary")]
    public class MediaLibraryXml
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(MediaLibraryXml));

        public MediaLibraryXml()
        {
            Elements = new List<IMediaLibraryItemInternal>();
        }

        [XmlIgnore]
        public List<IMediaLibraryItemInternal> Elements { get; set; }

        /// <summary>
        /// The top items as the file holds them.
        /// </summary>
        [XmlArray("Elements")]
        [XmlArrayItem("Item")]
        public MediaLibraryItem[] StoredElements
        {
            get { return Elements.OfType<MediaLibraryItem>().ToArray(); }
            set { Elements = value == null ? new List<IMediaLibraryItemInternal>() : value.Cast<IMediaLibraryItemInternal>().ToList(); }
        }

        /// <summary>
        /// Adds an item at the top of the library.
        /// </summary>
        public void AddElement(IMediaLibraryItemInternal element)
        {
            element.Parent = null;
            Elements.Add(element);
        }

        /// <summary>
        /// Reads a library; the parents of its items are set.
        /// </summary>
        public static MediaLibraryXml FromXml(Stream stream)
        {
            var library = (MediaLibraryXml)Serializer.Deserialize(stream);
            foreach (var element in library.Elements)
            {
                element.Parent = null;
                MediaManager.FixParentChildRelation(element);
            }
            return library;
        }

        public void SaveToXml(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }
    }
}

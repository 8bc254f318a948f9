using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;

namespace Torverex.Content.MediaLibrary
{
    /// <summary>
    /// An item of the media library: a folder, or (in the derived classes) a medium. The parent
    /// is not stored; <see cref="MediaManager.FixParentChildRelation"/> sets it again after reading.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(MediaLibraryImageItem))]
    [XmlInclude(typeof(MediaLibraryVideoItem))]
    public class MediaLibraryItem : IMediaLibraryItemInternal
    {
        public MediaLibraryItem()
        {
            Children = new List<IMediaLibraryItemInternal>();
        }

        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public MediaTopologyType ItemType { get; set; }

        [XmlAttribute]
        public MediaFileType Category { get; set; }

        [XmlIgnore]
        public IMediaLibraryItemInternal Parent { get; set; }

        [XmlIgnore]
        public List<IMediaLibraryItemInternal> Children { get; set; }

        IEnumerable<IMediaLibraryItemInternal> IMediaLibraryItemInternal.Children
        {
            get { return Children; }
        }

        /// <summary>
        /// The children as the file holds them.
        /// </summary>
        [XmlArray("Children")]
        [XmlArrayItem("Item")]
        public MediaLibraryItem[] StoredChildren
        {
            get { return Children == null ? new MediaLibraryItem[0] : Children.OfType<MediaLibraryItem>().ToArray(); }
            set { Children = value == null ? new List<IMediaLibraryItemInternal>() : value.Cast<IMediaLibraryItemInternal>().ToList(); }
        }

        public void AddChild(IMediaLibraryItemInternal child)
        {
            if (Children == null)
            {
                Children = new List<IMediaLibraryItemInternal>();
            }
            Children.Add(child);
            child.Parent = this;
        }

        public bool RepresentsSameNode(IMediaLibraryItemInternal other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (ItemType != other.ItemType || Category != other.Category || !string.Equals(DisplayName, other.DisplayName, StringComparison.Ordinal))
            {
                return false;
            }
            if (Parent == null || other.Parent == null)
            {
                return Parent == null && other.Parent == null;
            }
            return Parent.RepresentsSameNode(other.Parent);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}

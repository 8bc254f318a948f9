/*
 * Wraps an internal media library node so it can be returned to clients, with subclasses for image
 * and video nodes. CreateMediaLibraryItem picks the most specific wrapper for a node, and the
 * constructor calls it for each child, so a whole tree is wrapped from its root. Property setters
 * write straight through to the wrapped node, and equality compares identity, name, type and
 * category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Newtonsoft.Json;

namespace SympholightWebApi.Entities.MediaLibrary
{
    /// <summary>
    /// Wrapper for IMediaLibraryItemInternal.
    /// </summary>
    public class MediaLibraryItem : IEquatable<MediaLibraryItem>
    {
        #region fields
        /// <summary>
        /// The wrapped node; every property except Children reads and writes it directly.
        /// </summary>
        private readonly IMediaLibraryItemInternal _item;

        private IEnumerable<MediaLibraryItem> _children;
        #endregion

        #region constructor
        /// <summary>
        /// Creates new instance of <see cref="MediaLibraryItem"/>.
        /// </summary>
        protected MediaLibraryItem(IMediaLibraryItemInternal mediaLibraryItem)
        {
            _item = mediaLibraryItem;

            // Children stays null, not empty, when the node has no children, so callers must check
            // for null.
            if (_item.Children != null  && _item.Children.Any())
            {
                // Select is deferred, so each enumeration of Children calls the factory again and
                // yields new wrapper objects for the same child nodes.
                Children = _item.Children.Select(CreateMediaLibraryItem);
            }
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Abstract factory method.
        /// </summary>
        public static MediaLibraryItem CreateMediaLibraryItem(IMediaLibraryItemInternal item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            MediaLibraryItem mediaItem = null;

            // Video is tested first because a video node also passes the image test, since
            // MediaLibraryVideoItem is built through the image base; reversing the order would
            // turn videos into plain image wrappers.
            var videoItem = item as IMediaLibraryVideoItemInternal;
            if (videoItem != null)
            {
                mediaItem = new MediaLibraryVideoItem(videoItem);
            }

            IMediaLibraryImageItemInternal imageItem;
            if (mediaItem == null && (imageItem = item as IMediaLibraryImageItemInternal) != null)
            {
                mediaItem = new MediaLibraryImageItem(imageItem);
            }

            // Any non-null node that matched neither subtype falls back to the base wrapper.
            if (mediaItem == null && item is IMediaLibraryItemInternal)
            {
                mediaItem = new MediaLibraryItem(item);
            }

            if (mediaItem == null)
            {
                throw new InvalidOperationException(string.Format("Invalid media library item: {0}", item.GetType()));
            }

            return mediaItem;
        }
        #endregion

        #region IMediaLibraryItemInternal

        /// <summary>
        /// Children of the node.
        /// </summary>
        public IEnumerable<MediaLibraryItem> Children
        {
            get { return this._children; }
            set { this._children = value; }
        }

        /// <summary>
        /// Returns the parent's GUID.
        /// </summary>
        public Guid Parent
        {
            // A node with no parent reports Guid.Empty.
            get { return _item.Parent == null ? Guid.Empty : _item.Parent.Id; }
            // The setter changes the Id on the existing parent object rather than attaching a new
            // parent, so a parent must already be present.
            set { _item.Parent.Id = value; }
        }

        /// <summary>
        /// Gets the display name of the item. 
        /// When setting the display name, uniqueness is NOT enforced.
        /// Need to ensure this when setting parents.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _item.DisplayName;
            }

            set
            {
                _item.DisplayName = value;
            }
        }

        /// <summary>
        /// Gets the ID of the item.
        /// </summary>
        public Guid Identifier
        {
            get
            {
                return _item.Id;
            }

            set
            {
                _item.Id = value;
            }
        }

        /// <summary>
        /// Gets the item's type.
        /// </summary>
        public MediaTopologyType ItemType
        {
            get
            {
                return _item.ItemType;
            }

            set
            {
                _item.ItemType = value;
            }
        }

        /// <summary>
        /// Gets the item's category.
        /// </summary>
        public MediaFileType Category
        {
            get
            {
                return _item.Category;
            }

            set
            {
                _item.Category = value;
            }
        }

        #endregion

        #region IEquatable

        public bool Equals(MediaLibraryItem other)
        {
            // Children and Parent are not compared. For example, two wrappers with the same
            // Identifier but display names "A" and "a" are unequal, because the string comparison
            // is ordinal.
            return other != null &&
                Equals(Identifier, other.Identifier) &&
                String.Equals(DisplayName, other.DisplayName) &&
                ItemType == other.ItemType &&
                Category == other.Category;
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            // A null or empty name gives an empty string; a name "Intro" gives "DisplayName:
            // Intro".
            return string.IsNullOrEmpty(DisplayName) ? string.Empty : ("DisplayName: " + DisplayName);
        }

        #endregion
    }
}

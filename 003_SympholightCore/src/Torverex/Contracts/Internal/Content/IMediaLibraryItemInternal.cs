using System;
using System.Collections.Generic;
using Torverex.Contracts.Content;

namespace Torverex.Contracts.Internal.Content
{
    /// <summary>
    /// An item of the media library: a folder or a medium.
    /// </summary>
    public interface IMediaLibraryItemInternal
    {
        Guid Id { get; set; }

        string DisplayName { get; set; }

        MediaTopologyType ItemType { get; set; }

        MediaFileType Category { get; set; }

        /// <summary>
        /// Null at the top of the library.
        /// </summary>
        IMediaLibraryItemInternal Parent { get; set; }

        IEnumerable<IMediaLibraryItemInternal> Children { get; }

        /// <summary>
        /// Adds an item below this one and makes this its parent.
        /// </summary>
        void AddChild(IMediaLibraryItemInternal child);

        /// <summary>
        /// True when <paramref name="other"/> stands for the same node of the library (same kind,
        /// name and parent path), whatever the ids of the two.
        /// </summary>
        bool RepresentsSameNode(IMediaLibraryItemInternal other);
    }
}

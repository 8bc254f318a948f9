using System;
using System.Collections.Generic;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.UserAccess;
using Torverex.Contracts.UserAccess;

namespace Torverex.Contracts.Providers
{
    /// <summary>
    /// The media library of the loaded project.
    /// </summary>
    public interface IMediaLibraryProvider
    {
        /// <summary>
        /// All items, folders and media, as one list.
        /// </summary>
        IEnumerable<IMediaLibraryItemInternal> Items { get; }

        /// <summary>
        /// The top items; folders hold the others as their children.
        /// </summary>
        IEnumerable<IMediaLibraryItemInternal> ItemTree { get; }

        bool Contains(Guid id);

        void Remove(Guid id);

        /// <summary>
        /// A job that encodes the video file of the user storage location into the library
        /// folder; it runs once started.
        /// </summary>
        IImportVideoJob GetImportVideoJob(string name, string sourceFilename, UserLocation source, string mediaLibraryFolder, IEncodingParameters encodingParameters, UserJobCreatorInternal creator);
    }
}

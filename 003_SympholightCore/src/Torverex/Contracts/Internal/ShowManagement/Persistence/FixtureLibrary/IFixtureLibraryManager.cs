using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary
{
    /// <summary>
    /// Manages the fixture library of the show.
    /// </summary>
    public interface IFixtureLibraryManager
    {
        /// <summary>
        /// Gets a value indicating whether a custom fixture library is in use.
        /// </summary>
        bool UsesCustomLibrary { get; }

        event EventHandler LibraryImported;

        bool ImportFromFile(ZipFile zipFile);

        void ImportDefaultLibrary();

        void ImportFromStream(Stream libraryStream);

        void ExportToFile(ref Dictionary<string, Stream> media);

        Stream GetFixtureLibrary(ZipFile zipFile);

        FileStream GetFixtureLibrary();
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using SympholightCore.AppConfiguration;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Contracts.Internal.Engine;
using Ionic.Zip;

namespace SympholightCore.ShowManagement.Persistence.FixtureLibrary
{
    /// <summary>
    /// Manages the fixture library ('Fixtures.zip').
    /// </summary>
    public sealed class FixtureLibraryManager : IFixtureLibraryManager
    {
        /// <summary>
        /// File name of the fixture library.
        /// </summary>
        public static string FixtureLibraryFileName;

        private readonly ISystemModel _systemModel;
        private readonly IFixtureDeviceTypeRegistration _registration;
        private readonly string _libraryFilePath;
        private readonly IPathHelper _pathHelper;
        private bool _canImportLibrary;

        internal FixtureLibraryManager(IPathHelper pathHelper, ISystemModel systemModel, IFixtureDeviceTypeRegistration registration)
        {
            _systemModel = systemModel;
            _registration = registration;
            _pathHelper = pathHelper;
            // The library file lives under the versioned system path, so each versioned path has
            // its own Fixtures.zip.
            _libraryFilePath = pathHelper.GetPath(RootPathKind.SystemPath, VersionedPath.Versioned, "Fixtures.zip");
            _canImportLibrary = false;
        }

        /// <summary>
        /// Indicates if a custom fixture library exists.
        /// </summary>
        public bool UsesCustomLibrary
        {
            get { return _systemModel.ContainsCustomFixtures; }
        }

        /// <summary>
        /// Occurs when a new fixture library has been imported.
        /// </summary>
        public event EventHandler LibraryImported;

        /// <summary>
        /// Imports the fixture library from the specified file resource.
        /// </summary>
        /// <param name="zipFile">The file resource to import from.</param>
        /// <returns><c>true</c> if the fixture library was imported successfully; otherwise <c>false</c>.</returns>
        public bool ImportFromFile(ZipFile zipFile)
        {
            var fileName = Path.GetFileName(_libraryFilePath);
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // The first entry whose path contains the library file name wins, so entries in
            // subfolders or with longer names also match.
            foreach (var entry in zipFile.Entries)
            {
                if (entry.FileName.Contains(fileName))
                {
                    // Create truncates any existing library before extraction, so a failing
                    // extract can leave a partial file behind.
                    using (var fileStm = new FileInfo(_libraryFilePath).Create())
                    {
                        entry.Extract(fileStm);
                    }
                    // Fixture types are registered again only after the file is fully written,
                    // then listeners are told.
                    Initialize();
                    LibraryImported?.Invoke(this, EventArgs.Empty);
                    _canImportLibrary = true;
                    return true;
                }
            }

            // When the archive has no library, the default one is restored only if a custom one
            // was imported earlier; the method returns true in every case.
            ImportDefaultLibrary();
            return true;
        }

        /// <summary>
        /// Imports the fixture library from the installation directory.
        /// </summary>
        public void ImportDefaultLibrary()
        {
            // True only after a custom library was imported, so the installation library is not
            // imported again when it is already in use.
            if (_canImportLibrary)
            {
                var exitCode = LibraryMerger.ImportLasLibrary(_pathHelper);
                // Any exit code other than Success registers all fixture types.
                Initialize(exitCode != LibraryMerger.ExitCode.Ok);
                LibraryImported?.Invoke(this, EventArgs.Empty);
                _canImportLibrary = false;
            }
        }

        /// <summary>
        /// Imports the fixture library from the specified stream.
        /// </summary>
        /// <param name="libraryStream">The source stream.</param>
        public void ImportFromStream(Stream libraryStream)
        {
            using (var fileStm = new FileInfo(_libraryFilePath).Create())
            {
                libraryStream.CopyTo(fileStm);
            }
            Initialize();
            LibraryImported?.Invoke(this, EventArgs.Empty);
            _canImportLibrary = true;
        }

        /// <summary>
        /// Gets the fixture library and adds it to the specified media.
        /// </summary>
        public void ExportToFile(ref Dictionary<string, Stream> media)
        {
            // Produces nothing unless a custom library is in use and the file exists and is
            // non-empty. The caller owns the memory stream added to media.
            using (var fileStm = GetFixtureLibrary())
            {
                if (fileStm != null && fileStm.Length > 0)
                {
                    var memoryStm = new MemoryStream();
                    fileStm.CopyTo(memoryStm);
                    memoryStm.Seek(0, SeekOrigin.Begin);
                    if (fileStm.Name != null)
                    {
                        // Dictionary.Add throws if media already has a "Fixtures.zip" key.
                        media.Add("Fixtures.zip", memoryStm);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the fixture library zip file.
        /// </summary>
        /// <param name="zipFile">The fixture library zip file, which is part of a project e.g.</param>
        public Stream GetFixtureLibrary(ZipFile zipFile)
        {
            Stream fixtureStream = null;
            foreach (var entry in zipFile.Entries)
            {
                // Exact, case-insensitive name match, unlike the Contains match in ImportFromFile.
                // The returned stream is positioned at its end after Extract; callers must rewind
                // it.
                if (String.Equals(entry.FileName,"Fixtures.zip",StringComparison.InvariantCultureIgnoreCase))
                {
                    fixtureStream = new MemoryStream();
                    entry.Extract(fixtureStream);
                    break;
                }
            }

            return fixtureStream;
        }

        /// <summary>
        /// Returns the installed fixture library instead of a file stored inside a project or user-archive.
        /// </summary>
        /// <returns>The file stream of the fixture library.</returns>
        public FileStream GetFixtureLibrary()
        {
            FileStream fileStream = null;
            // Returns null when no custom library is in use, even if the file exists. The caller
            // must dispose the stream.
            if (UsesCustomLibrary && File.Exists(_libraryFilePath))
            {
                fileStream = new FileStream(_libraryFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                fileStream.Seek(0, SeekOrigin.Begin);
            }
            return fileStream;
        }

        private void Initialize(bool allFixtureTypes = false)
        {
            // All types are unregistered before registering again, so types from the old library
            // do not linger.
            _systemModel.UnregisterAllFixtureDeviceTypes();
            _registration.RegisterFixtureDeviceTypes(allFixtureTypes);
        }
    }
}

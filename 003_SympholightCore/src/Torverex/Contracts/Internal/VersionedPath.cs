using System;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Whether a path resolved by <see cref="IPathHelper"/> lies in the folder of the running
    /// version below its root (the flag <see cref="Versioned"/>, which each of the versioned
    /// names carries) or directly below the root. The other bits only name the kind of content.
    /// </summary>
    [Flags]
    public enum VersionedPath
    {
        None = 0,
        NonVersioned = 0,
        Absolute = 0,
        Versioned = 1,
        Version = Versioned | 1 << 1,
        Yes = Versioned | 1 << 2,
        VersionedOnly = Versioned | 1 << 3,
        VersionAndCatalog = Versioned | 1 << 4,
        Latest = Versioned | 1 << 5,
        Current = Versioned | 1 << 6,
        VersionedPath = Versioned | 1 << 7,
        Settings = 1 << 8,
        LocalUser = 1 << 9,
        Exclusive = 1 << 10,
        Library = 1 << 11,
        LasLibrary = 1 << 12,
        DmxDeviceIndex = 1 << 13,
        Effects = 1 << 14,
        Assemblies = 1 << 15,
        CommonParameters = 1 << 16,
        Configuration = 1 << 17,
        LocalPath = 1 << 18,
        Program = 1 << 19,
        Resource = 1 << 20,
        SharedConfig = 1 << 21,
        SharedFile = 1 << 22,
        Volatile = 1 << 23,
        Web = 1 << 24,
        Writable = 1 << 25,
        /// <summary>
        /// The folder of the running version, as a file written for release 12.3 and later
        /// reads it (the admin pages' configuration file).
        /// </summary>
        Version012_003 = Versioned | 1 << 26
    }
}

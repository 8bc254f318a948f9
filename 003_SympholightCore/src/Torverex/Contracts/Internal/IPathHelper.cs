namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Resolves the program's directories: a root (<see cref="RootPathKind"/>), optionally the
    /// folder of the running version below it (<see cref="VersionedPath"/>), then the given parts.
    /// </summary>
    public interface IPathHelper
    {
        /// <summary>
        /// The directory of the machine's configuration (read and written).
        /// </summary>
        string SettingsRootDirectory { get; }

        /// <summary>
        /// The directory of the program's data (read and written).
        /// </summary>
        string DataRootDirectory { get; }

        /// <summary>
        /// The configuration common to all users (read only).
        /// </summary>
        string CommonRootDirectory { get; }

        string GetPath(RootPathKind root, VersionedPath versioned, params string[] parts);

        /// <summary>
        /// The path below the folder of every version found under the root, oldest version first.
        /// </summary>
        string[] GetAllVersionedPaths(RootPathKind root, params string[] parts);

        /// <summary>
        /// Copies the settings file shipped with the program to the settings directory when it is
        /// not there yet.
        /// </summary>
        void UpdateSettingsFile(string fileName);

        /// <summary>
        /// Deletes the files and folders inside the folder, keeping the folder.
        /// </summary>
        void ClearFolder(string path);
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Resolves the program's directories below three roots handed in by the start: the local
    /// application root (per machine user), the roaming root (per user profile) and the common
    /// root (all users). An empty roaming or common root falls back to the local one, and a
    /// leading "~" stands for the home directory. Versioned paths use the folder
    /// "major.minor" of the running core. Backslashes in parts are read as directory separators.
    /// </summary>
    public sealed class PathHelper : IPathHelper
    {
        /// <summary>
        /// The folder below the root that holds the installed content packages.
        /// </summary>
        public const string CmsPackageFolder = "CmsPackages";

        private readonly string localAppRoot;
        private readonly string roamingAppRoot;
        private readonly string commonAppRoot;
        private readonly string versionFolder;

        public PathHelper(string localAppRoot, string roamingAppRoot, string commonAppRoot)
        {
            if (string.IsNullOrEmpty(localAppRoot))
            {
                throw new ArgumentException("The local application root must be given.", nameof(localAppRoot));
            }

            this.localAppRoot = ExpandHome(localAppRoot);
            this.roamingAppRoot = string.IsNullOrEmpty(roamingAppRoot) ? this.localAppRoot : ExpandHome(roamingAppRoot);
            this.commonAppRoot = string.IsNullOrEmpty(commonAppRoot) ? this.localAppRoot : ExpandHome(commonAppRoot);
            var version = typeof(PathHelper).Assembly.GetName().Version;
            this.versionFolder = version.Major + "." + version.Minor;
        }

        public string SettingsRootDirectory => this.localAppRoot;

        public string DataRootDirectory => this.localAppRoot;

        public string CommonRootDirectory => this.commonAppRoot;

        public string GetPath(RootPathKind root, VersionedPath versioned, params string[] parts)
        {
            string path = GetRoot(root);
            if ((versioned & VersionedPath.Versioned) == VersionedPath.Versioned)
            {
                path = Path.Combine(path, this.versionFolder);
            }

            return Combine(path, parts);
        }

        public string[] GetAllVersionedPaths(RootPathKind root, params string[] parts)
        {
            string rootPath = GetRoot(root);
            if (!Directory.Exists(rootPath))
            {
                return new string[0];
            }

            return new DirectoryInfo(rootPath).GetDirectories()
                .Select(d => new { Directory = d, Version = Version.TryParse(d.Name, out var v) ? v : null })
                .Where(d => d.Version != null)
                .OrderBy(d => d.Version)
                .Select(d => Combine(d.Directory.FullName, parts))
                .ToArray();
        }

        public void UpdateSettingsFile(string fileName)
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            string target = Path.Combine(this.SettingsRootDirectory, fileName);
            if (File.Exists(shipped) && !File.Exists(target))
            {
                Directory.CreateDirectory(this.SettingsRootDirectory);
                File.Copy(shipped, target);
            }
        }

        public void ClearFolder(string path)
        {
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return;
            }

            foreach (var file in directory.GetFiles())
            {
                file.Delete();
            }

            foreach (var subDirectory in directory.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }

        private string GetRoot(RootPathKind root)
        {
            switch (root)
            {
                case RootPathKind.User:
                case RootPathKind.UserProfile:
                case RootPathKind.UserSettings:
                case RootPathKind.UserFolder:
                case RootPathKind.UserAppdata:
                case RootPathKind.Document:
                case RootPathKind.ApplicationData:
                case RootPathKind.AppDataPath:
                case RootPathKind.Show:
                    return this.roamingAppRoot;
                case RootPathKind.Common:
                case RootPathKind.CommonApplicationData:
                case RootPathKind.CommonPatchOrUpdate:
                case RootPathKind.PatchOrUpdateData:
                case RootPathKind.ProgramData:
                case RootPathKind.Programdata:
                case RootPathKind.SharedPluginData:
                case RootPathKind.UserDataCommon:
                case RootPathKind.SystemPath:
                case RootPathKind.SystemFilesRoot:
                case RootPathKind.Root:
                    return this.commonAppRoot;
                case RootPathKind.Application:
                    return AppDomain.CurrentDomain.BaseDirectory;
                case RootPathKind.Temp:
                    return Path.Combine(Path.GetTempPath(), Path.GetFileName(this.localAppRoot.TrimEnd(Path.DirectorySeparatorChar)));
                default:
                    return this.localAppRoot;
            }
        }

        private static string Combine(string path, string[] parts)
        {
            foreach (var part in parts ?? new string[0])
            {
                if (!string.IsNullOrEmpty(part))
                {
                    path = Path.Combine(path, part.Replace('\\', Path.DirectorySeparatorChar));
                }
            }

            return path;
        }

        private static string ExpandHome(string path)
        {
            if (path == "~" || path.StartsWith("~/", StringComparison.Ordinal))
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
            }

            return path;
        }
    }
}

using System;
using Torverex.Contracts;
using Torverex.Contracts.Internal;

namespace SympholightServer
{
    /// <summary>
    /// The platform of the headless server: the machine the authoring tool runs on, with the
    /// headless server frontend.
    /// </summary>
    public sealed class HeadlessPlatformInformation : IPlatformInformation
    {
        private readonly IPathHelper pathHelper;

        public HeadlessPlatformInformation(IPathHelper pathHelper, string logDirectory)
        {
            if (string.IsNullOrEmpty(logDirectory))
            {
                throw new ArgumentException("The log directory must not be null or empty.", nameof(logDirectory));
            }

            this.pathHelper = pathHelper ?? throw new ArgumentNullException(nameof(pathHelper));
            LogDirectory = logDirectory;
        }

        public SympholightHardwareBase HardwareBase => SympholightHardwareBase.Binary | SympholightHardwareBase.HeadlessServerFrontend;

        public string LogDirectory { get; }

        /// <summary>
        /// The configuration is written on shutdown to the file the configuration builder reads
        /// at the start.
        /// </summary>
        public string ConfigurationPath => this.pathHelper.GetPath(RootPathKind.Document, VersionedPath.LocalUser, Strings.Settings.File);
    }
}

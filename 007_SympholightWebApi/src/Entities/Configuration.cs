/*
 * Wraps an ISympholightConfiguration and forwards each interface property to it on every read, so
 * values always reflect the wrapped object's current state rather than a snapshot. Only Name
 * transforms its value: it substitutes the current user and machine names for the %USERNAME% and
 * %MACHINENAME% placeholders. IsWebserverEnabled carries JsonIgnore, so Newtonsoft.Json leaves it
 * out when an instance is serialized, while every other property appears in the output. The
 * wrapper has no setters, so nothing written through it can change the underlying configuration.
 */
namespace SympholightWebApi.Entities
{
    using System;

    using Torverex.Contracts;

    using Newtonsoft.Json;

    /// <summary>
    /// A simple controller configuration wrapper.
    /// This class is needed to remove this properties from the web api interface
    /// </summary>
    public class Configuration : ISympholightConfiguration
    {
        /// <summary>
        /// The configuration to wrap
        /// </summary>
        private readonly ISympholightConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        /// <param name="configuration">
        /// The configuration to wrap
        /// </param>
        public Configuration(ISympholightConfiguration configuration)
        {
            // The reference is stored without a check, so the argument must be non-null; every
            // property reads through it, and a null would only fail on the first property access.
            // The wrapper has no state of its own. For Name, a wrapped value of
            // "%USERNAME%-%MACHINENAME%" read by user "operator" on machine "HOST1" yields
            // "operator-HOST1". A name without placeholders is returned unchanged.
            this.configuration = configuration;
        }

        /// <inheritdoc/>
        public string[] DisabledEnetIpAddresses => this.configuration.DisabledEnetIpAddresses;

        /// <inheritdoc/>
        public string[] EnabledEnetIpAddresses => this.configuration.EnabledEnetIpAddresses;

        /// <inheritdoc/>
        public string Name => this.configuration.Name.Replace("%USERNAME%", Environment.UserName).Replace("%MACHINENAME%", Environment.MachineName);

        /// <inheritdoc/>
        public Guid InstanceId => this.configuration.InstanceId;

        /// <inheritdoc/>
        public byte EngineFps => this.configuration.EngineFps;

        /// <inheritdoc/>
        public string WebserverIpAddress => this.configuration.WebserverIpAddress;

        /// <inheritdoc/>
        public int WebserverPort => this.configuration.WebserverPort;

        /// <inheritdoc/>
        [JsonIgnore]
        public bool IsWebserverEnabled => this.configuration.IsWebserverEnabled;

        /// <inheritdoc/>
        public bool IsAutoRestoreProjectEnabled => this.configuration.IsAutoRestoreProjectEnabled;

        /// <inheritdoc/>
        public int MaximumLogFileAge => this.configuration.MaximumLogFileAge;

        /// <inheritdoc/>
        public string NtpServer => this.configuration.NtpServer;

        /// <inheritdoc/>
        public bool IsBackupEnabled => this.configuration.IsBackupEnabled;

        /// <inheritdoc/>
        public bool IsBackupMaster => this.configuration.IsBackupMaster;

        /// <inheritdoc/>
        public int BackupPort => this.configuration.BackupPort;

        /// <inheritdoc/>
        public string BackupProjectFilePath => this.configuration.BackupProjectFilePath;

        /// <inheritdoc/>
        public string BackupPartnerAddress => this.configuration.BackupPartnerAddress;

        /// <inheritdoc/>
        public string UserStorageDirectory => this.configuration.UserStorageDirectory;

        /// <inheritdoc/>
        public bool IsAutomaticNodeReplacementEnabled => this.configuration.IsAutomaticNodeReplacementEnabled;

        /// <inheritdoc/>
        public bool IsEbusDebuggingEnabled => this.configuration.IsEbusDebuggingEnabled;

        /// <inheritdoc/>
        public string DataHubServer => this.configuration.DataHubServer;

        /// <inheritdoc/>
        public bool ArtNetEnabled => this.configuration.ArtNetEnabled;

        /// <inheritdoc/>
        public bool ArtNetSync => this.configuration.ArtNetSync;

        /// <inheritdoc/>
        public bool ArtNetUseOptimizedTiming => this.configuration.ArtNetUseOptimizedTiming;

        /// <inheritdoc/>
        public string[] ArtNetMacAllowList => this.configuration.ArtNetMacAllowList;

        /// <inheritdoc/>
        public string[] ArtNetMacDenyList => this.configuration.ArtNetMacDenyList;

        /// <inheritdoc/>
        public string[] ArtNetIpAllowList => this.configuration.ArtNetIpAllowList;

        /// <inheritdoc/>
        public string[] ArtNetIpDenyList => this.configuration.ArtNetIpDenyList;

        /// <inheritdoc/>
        public string ArtNetDefaultInterface => this.configuration.ArtNetDefaultInterface;

        /// <inheritdoc/>
        public bool SacnEnabled => this.configuration.SacnEnabled;

        /// <inheritdoc/>
        public bool SacnUseOptimizedTiming => this.configuration.SacnUseOptimizedTiming;

        /// <inheritdoc/>
        public string SacnLocalInterface => this.configuration.SacnLocalInterface;
    }
}

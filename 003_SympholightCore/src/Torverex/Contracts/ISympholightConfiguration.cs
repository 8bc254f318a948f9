using System;

namespace Torverex.Contracts
{
    /// <summary>
    /// The settings of this instance that clients of the web API may read.
    /// </summary>
    public interface ISympholightConfiguration
    {
        string[] DisabledEnetIpAddresses { get; }

        string[] EnabledEnetIpAddresses { get; }

        string Name { get; }

        Guid InstanceId { get; }

        byte EngineFps { get; }

        string WebserverIpAddress { get; }

        int WebserverPort { get; }

        bool IsWebserverEnabled { get; }

        bool IsAutoRestoreProjectEnabled { get; }

        int MaximumLogFileAge { get; }

        string NtpServer { get; }

        bool IsBackupEnabled { get; }

        bool IsBackupMaster { get; }

        int BackupPort { get; }

        string BackupProjectFilePath { get; }

        string BackupPartnerAddress { get; }

        string UserStorageDirectory { get; }

        bool IsAutomaticNodeReplacementEnabled { get; }

        bool IsEbusDebuggingEnabled { get; }

        string DataHubServer { get; }

        bool ArtNetEnabled { get; }

        bool ArtNetSync { get; }

        bool ArtNetUseOptimizedTiming { get; }

        string[] ArtNetMacAllowList { get; }

        string[] ArtNetMacDenyList { get; }

        string[] ArtNetIpAllowList { get; }

        string[] ArtNetIpDenyList { get; }

        string ArtNetDefaultInterface { get; }

        bool SacnEnabled { get; }

        bool SacnUseOptimizedTiming { get; }

        string SacnLocalInterface { get; }
    }
}

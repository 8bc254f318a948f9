using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using Torverex.Contracts.Internal.Astronomy;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// All settings of this instance, as the core and its hosts read and change them (saved as
    /// XML).
    /// </summary>
    public interface ISympholightConfigurationInternal : ISympholightConfiguration, INotifyPropertyChanged
    {
        new List<String> DisabledEnetIpAddresses { get; set; }

        new List<String> EnabledEnetIpAddresses { get; set; }

        new String Name { get; set; }

        Boolean ExtendedMultiThreading { get; set; }

        Int32 MinimumRenderedFunctionsPerCore { get; set; }

        Int32 MaximumRenderedFunctionsPerCore { get; set; }

        Boolean UsesNewEngine { get; set; }

        new Guid InstanceId { get; set; }

        new Byte EngineFps { get; set; }

        new Boolean IsWebserverEnabled { get; set; }

        new String WebserverIpAddress { get; set; }

        new Int32 WebserverPort { get; set; }

        String Username { get; set; }

        /// <summary>
        /// The Base64 form of the password's hash.
        /// </summary>
        String Password { get; set; }

        new Boolean IsAutoRestoreProjectEnabled { get; set; }

        Int32 AutoSaveInterval { get; set; }

        Boolean IsStaticFileHostingEnabled { get; set; }

        Int32 StaticFileWebserverPort { get; set; }

        String StaticFileWebserverUsername { get; set; }

        /// <summary>
        /// The Base64 form of the password's hash.
        /// </summary>
        String StaticFileWebserverPassword { get; set; }

        new Boolean IsAutomaticNodeReplacementEnabled { get; set; }

        new Boolean IsEbusDebuggingEnabled { get; set; }

        AstronomicEvent DefaultAstronomicEvent { get; set; }

        Twilight DefaultAstronomicTwilight { get; set; }

        String DefaultAstronomicLocationName { get; set; }

        String DefaultAstronomicLocationCountry { get; set; }

        Int64 DefaultAstronomicLatitudeDegrees { get; set; }

        Int64 DefaultAstronomicLatitudeMinutes { get; set; }

        LatitudeSign DefaultAstronomicLatitudeSign { get; set; }

        Int64 DefaultAstronomicLongitudeDegrees { get; set; }

        Int64 DefaultAstronomicLongitudeMinutes { get; set; }

        LongitudeSign DefaultAstronomicLongitudeSign { get; set; }

        Int64 DefaultAstronomicTimeOffset { get; set; }

        Int64 DefaultAstronomicLatestStartOffset { get; set; }

        String DefaultAstronomicTimeZoneStandardName { get; set; }

        String DefaultAstronomicTimeZoneDisplayName { get; set; }

        String DefaultAstronomicTimeZoneDayLightName { get; set; }

        new Int32 MaximumLogFileAge { get; set; }

        Int32 TimezoneIndex { get; set; }

        Boolean CooperationEnabled { get; set; }

        Boolean LogDebugToFile { get; set; }

        new String NtpServer { get; set; }

        /// <summary>
        /// Minutes between synchronizations with the time server.
        /// </summary>
        Int32 NtpSynchronizationInterval { get; set; }

        String DataCollectionConfiguration { get; set; }

        new Boolean IsBackupEnabled { get; set; }

        new Boolean IsBackupMaster { get; set; }

        new Int32 BackupPort { get; set; }

        new String BackupProjectFilePath { get; set; }

        new String BackupPartnerAddress { get; set; }

        Boolean IsAvailableControllersIdentifyModeEnabled { get; set; }

        new String UserStorageDirectory { get; set; }

        String DatabaseAddress { get; set; }

        String DatabasePassword { get; set; }

        Int32 DatabasePort { get; set; }

        Boolean DatabaseUseSsl { get; set; }

        Boolean EnableRestHttp { get; set; }

        Boolean EnableRestHttps { get; set; }

        Boolean UseOwnSslCertificate { get; set; }

        String SslCertificateFilename { get; set; }

        String SslCertificatePassword { get; set; }

        new String DataHubServer { get; set; }

        String DataHubUsername { get; set; }

        String DataHubPassword { get; set; }

        new Boolean ArtNetEnabled { get; set; }

        new Boolean ArtNetSync { get; set; }

        new Boolean ArtNetUseOptimizedTiming { get; set; }

        new List<String> ArtNetMacAllowList { get; set; }

        new List<String> ArtNetMacDenyList { get; set; }

        new List<String> ArtNetIpAllowList { get; set; }

        new List<String> ArtNetIpDenyList { get; set; }

        new String ArtNetDefaultInterface { get; set; }

        new Boolean SacnEnabled { get; set; }

        new Boolean SacnUseOptimizedTiming { get; set; }

        new String SacnLocalInterface { get; set; }

        /// <summary>
        /// Raised when the configuration has been saved.
        /// </summary>
        event EventHandler ConfigurationChanged;

        void SaveToXml(Stream xmlStream);

        /// <summary>
        /// Saves to the configuration file; null on success, else the error text.
        /// </summary>
        string SaveToFile(IPathHelper pathHelper);

        IPAddress GetBackupPartnerAddress();

        void SetDatabasePassword(string clearTextPassword);

        string GetDatabasePassword();

        void SetSslCertificatePassword(string clearTextPassword);

        string GetSslCertificatePassword();
    }
}

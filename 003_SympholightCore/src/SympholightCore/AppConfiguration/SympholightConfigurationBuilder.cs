    /*
     * Builds the runtime configuration by filling a caller-supplied holder rather than creating a
     * new one. Build resolves the settings file path, and if that file exists it reads the XML
     * through SympholightConfiguration.FromXml and copies the values into the holder. It then
     * makes sure the log directory exists and applies platform-specific defaults last, so those
     * defaults override values loaded from disk. Build never writes the file back.
     */
    using System;
    using System.IO;
    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal;

namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Auf Basis von existierenden Konfigurationsdateien aufgebaute <see cref="ISympholightConfigurationInternal"/>.
    /// </summary>
    public class SympholightConfigurationBuilder : ISympholightConfigurationBuilder
    {
        private readonly IPathHelper m_pathHelper;
        private readonly ISympholightConfigurationInternal m_configurationHolder;
        private readonly IPlatformInformation m_platformInformation;
        /// <summary>
        /// Read once from the platform information at construction, so a later change to
        /// LogDirectory does not affect Build.
        /// </summary>
        private readonly String m_logDir;

        /// <summary>
        /// Initialisiert den Builder.
        /// </summary>
        /// <param name="pathHelper">Das zu nutzende Pfad-Auflösungs-Werkzeug.</param>
        /// <param name="configuration">Der zu initialisierende Konfigurations-Container.</param>
        /// <param name="platformInformation">Das zu nutzende <see cref="IPlatformInformation">Plattform-Objekt</see>.</param>
        public SympholightConfigurationBuilder(IPathHelper pathHelper, ISympholightConfigurationInternal configuration, IPlatformInformation platformInformation)
        {
            // All three dependencies are required, and a null argument fails immediately instead
            // of failing later inside Build.
            if (pathHelper == null)
            {
                throw new ArgumentNullException("pathHelper");
            }

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (platformInformation == null)
            {
                throw new ArgumentNullException("platformInformation");
            }

            m_pathHelper = pathHelper;
            m_configurationHolder = configuration;
            m_platformInformation = platformInformation;
            m_logDir = platformInformation.LogDirectory;
        }



        /// <summary>
        /// Erstellt einen <see cref="ISympholightConfigurationInternal"/>-Container auf Basis der vorhandenen Konfigurationsdatei, oder mit Standardwerten, falls keine Konfigurationsdatei existiert.
        /// </summary>
        /// <returns>Der Konfigurations-Container.
        /// </returns>
        public ISympholightConfigurationInternal Build()
        {
            var settingsFile = m_pathHelper.GetPath(RootPathKind.Document, VersionedPath.LocalUser, Torverex.Contracts.Strings.Settings.File);
            // The file existence check below runs after this call, so it sees any effect this call
            // has on the settings file.
            m_pathHelper.UpdateSettingsFile(Torverex.Contracts.Strings.Settings.File);
            // True only when no settings file is found, and it gates the first-run defaults for PC
            // and Raspberry further down.
            bool firstConfiguration = !File.Exists(settingsFile);

            if (File.Exists(settingsFile))
            {
                using (var fs = new FileInfo(settingsFile).OpenRead())
                {
                    firstConfiguration = false;
                    // FromXml returns null instead of throwing for unreadable or malformed XML,
                    // and that null is passed on to CopyPropertiesFrom unchanged.
                    m_configurationHolder.CopyPropertiesFrom(SympholightConfiguration.FromXml(fs));

	                // A loaded file with a missing or empty storage directory falls back to the
	                // App/LocalUser "UserData" path.
	                if (String.IsNullOrEmpty(m_configurationHolder.UserStorageDirectory))
	                {
		                m_configurationHolder.UserStorageDirectory = m_pathHelper.GetPath(RootPathKind.App, VersionedPath.LocalUser, "UserData");
	                }
                }
            }
            else
            {
                m_configurationHolder.UserStorageDirectory = m_pathHelper.GetPath(RootPathKind.App, VersionedPath.LocalUser, "UserData");
            }

            // Any failure to create the log directory is swallowed, so Build still returns a
            // configuration.
            try
            {
                if (!Directory.Exists(m_logDir))
	            {
		            Directory.CreateDirectory(m_logDir);
	            }
            }
            catch (Exception)
            {
            }

            // Default-Settings für bestimmte Plattformen setzen:
            if (m_platformInformation.HardwareBase == SympholightHardwareBase.PC)
            {
                // On PC the storage directory is always reset to the UserData path, overriding
                // whatever the settings file held. On other hardware bases except Raspberry, the
                // loaded or fallback value is kept.
                m_configurationHolder.UserStorageDirectory = m_pathHelper.GetPath(RootPathKind.App, VersionedPath.LocalUser, "UserData");                
                // These values apply only on a first run, so a user's saved choices are never
                // overwritten. For example, with no settings file the webserver port becomes 80
                // instead of the class default 8081.
                if (firstConfiguration)
                {
                    m_configurationHolder.WebserverPort = 80;
                    m_configurationHolder.IsAutoRestoreProjectEnabled = true;
                    m_configurationHolder.IsAutomaticNodeReplacementEnabled = false;
                    m_configurationHolder.LogDebugToFile = false;
                    m_configurationHolder.EnableRestHttp = true;
                    m_configurationHolder.EnableRestHttps = false;

                    m_configurationHolder.SacnLocalInterface = "127.0.0.1";

                    // "Name" is the default value of SympholightConfiguration._name, so the name
                    // is replaced only if it still holds that default.
                    if (m_configurationHolder.Name == "Name") // do not override name, if configuration is loaded
                    {
                        m_configurationHolder.Name = "EmulatorCore";
                    }
                }
            }
            else if (m_platformInformation.HardwareBase == SympholightHardwareBase.Raspberry)
            {
                m_configurationHolder.UserStorageDirectory = m_pathHelper.GetPath(RootPathKind.App, VersionedPath.LocalUser, "UserData");
                if (firstConfiguration)
                {
                    m_configurationHolder.WebserverPort = 80;
                    m_configurationHolder.IsAutoRestoreProjectEnabled = true;
                    m_configurationHolder.IsAutomaticNodeReplacementEnabled = false;
                    m_configurationHolder.LogDebugToFile = false;
                    m_configurationHolder.EnableRestHttp = true;
                    m_configurationHolder.EnableRestHttps = false;

                    m_configurationHolder.SacnLocalInterface = "127.0.0.1";

                    if (m_configurationHolder.Name == "Name") // do not override name, if configuration is loaded
                    {
                        m_configurationHolder.Name = "EmulatorPi";
                    }
                }
            }

            // The returned object is the same holder passed to the constructor, so the caller and
            // every other holder reference see the same values.
            return m_configurationHolder;
        }
    }
}

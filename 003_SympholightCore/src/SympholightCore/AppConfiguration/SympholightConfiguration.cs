using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Astronomy;
using Torverex.Dali.Annotations;
using AstronomicEvent = Torverex.Contracts.Internal.Astronomy.AstronomicEvent;
using Twilight = Torverex.Contracts.Internal.Astronomy.Twilight;
using Torverex.Sympholight.Engine.Management.Extensions;

namespace SympholightCore.AppConfiguration
{
	/// <summary>
	/// Diese Klasse enthält Konfigurationen die von den Nutzer konfiguriert werden können.
	/// Z.B.: Name der Sympholight Instanz.
	/// </summary>
	/// <remarks>See <see cref="INotifyPropertyChanged" />.
	/// </remarks>
	[Serializable]
	[XmlRoot("SympholightConfiguration")]
	public sealed class SympholightConfiguration : ISympholightConfigurationInternal,
		INotifyPropertyChanged, ISympholightConfiguration
	{
		/// <summary>
		/// Fields without an initializer start at the CLR default: false, null, zero or Guid.Empty.
		/// XmlSerializer builds an instance with the parameterless constructor and then sets only
		/// the elements present in the file. Every initializer below is therefore also the value a
		/// loaded file gets when it lacks that element.
		/// </summary>
		private Boolean _usesNewEngine;
		private String _databaseAddress;
		private String _databasePassword;
		private Boolean _databaseUseSsl;
		private Guid _instanceId;
		private Boolean _enableRestHttp;
		private Boolean _useOwnSslCertificate;
		private String _sslCertificateFilename;
		private String _sslCertificatePassword;
		private Boolean _isAutoRestoreProjectEnabled;
		private Int32 _autoSaveInterval;
		private Int64 _defaultAstronomicTimeOffset;
		private Int64 _defaultAstronomicLatestStartOffset;
		private Boolean _cooperationEnabled;
		private String _dataCollectionConfiguration;
		private Boolean _isBackupEnabled;
		private Boolean _isBackupMaster;
		private String _backupProjectFilePath;
		private String _backupPartnerAddress;
		private String _userStorageDirectory;
		private Boolean _isStaticFileHostingEnabled;
		private Boolean _isAutomaticNodeReplacementEnabled;
		private Boolean _isEbusDebuggingEnabled;
		private Boolean _isAvailableControllersIdentifyModeEnabled;
		private String _staticFileWebserverPassword;
		private Boolean _artNetEnabled;
		private Boolean _artNetUseOptimizedTiming;
		private String _artNetDefaultInterface;
		private Boolean _sacnEnabled;
		private String _sacnLocalInterface;
		private Boolean _sacnUseOptimizedTiming;
		/// <summary>
		/// Keep these lists non-null, because the explicit interface members call ToArray on them
		/// and would throw on null.
		/// </summary>
		private List<String> _disabledEnetIpAddresses = new List<String>();
		/// <summary>
		/// Never written to the file, because its property is marked XmlIgnore; only the disabled
		/// list persists.
		/// </summary>
		private List<String> _enabledEnetIpAddresses = new List<String>();
		private Int32 _minimumRenderedFunctionsPerCore = 256;
		private String _name = "Name";
		private Boolean _extendedMultiThreading = true;
		private Int32 _maximumRenderedFunctionsPerCore = 8192;
		private Int32 _databasePort = 6379;
		/// <summary>
		/// Byte limits the rate to 0 to 255 frames per second.
		/// </summary>
		private Byte _engineFps = 30;
		private Boolean _webserverEnabled = true;
		private String _webserverIpAddress = "<webserver-interface>";
		private Int32 _webserverPort = 8081;
		private String _username = "webconfig";
		private String _password = String.Empty;
		private Boolean _enableRestHttps = true;
		private AstronomicEvent _defaultAstronomicEvent = AstronomicEvent.Sunset;
		private Twilight _defaultAstronomicTwilight = Twilight.Civil;
		private String _defaultAstronomicLocationName = "<location-name>";
		private String _defaultAstronomicLocationCountry = "<location-country>";
		/// <summary>
		/// The default location is 52°27' N, 13°18' E. In decimal degrees that is 52 + 27/60 =
		/// 52.45 and 13 + 18/60 = 13.3.
		/// </summary>
		private Int64 _defaultAstronomicLatitudeDegrees = 52;
		private Int64 _defaultAstronomicLatitudeMinutes = 27;
		private LatitudeSign _defaultAstronomicLatitudeSign = LatitudeSign.North;
		private Int64 _defaultAstronomicLongitudeDegrees = 13;
		private Int64 _defaultAstronomicLongitudeMinutes = 18;
		private LongitudeSign _defaultAstronomicLongitudeSign = LongitudeSign.East;
		private String _defaultAstronomicTimeZoneStandardName = "<time-zone-standard-name>";
		private String _defaultAstronomicTimeZoneDisplayName = "<time-zone-display-name>";
		private String _defaultAstronomicTimeZoneDayLightName = "<time-zone-daylight-name>";
		private Int32 _maximumLogFileAge = 90;
		/// <summary>
		/// Starts at -1, a value no zero-based index can take.
		/// </summary>
		private Int32 _timezoneIndex = -1;
		private Boolean _logDebugToFile = true;
		private String _ntpServer = "";
		private Int32 _ntpSynchronizationInterval;
		private Int32 _backupPort = 13337;
		private Int32 _staticFileWebserverPort = 5002;
		private String _staticFileWebserverUsername = "webconfig";
		private String _dataHubServer = "<data-hub-server>";
		private String _dataHubUsername = "";
		private String _dataHubPassword = "";
		private Boolean _artNetSync = true;
		private List<String> _artNetMacAllowList = new List<String>();
		private List<String> _artNetMacDenyList = new List<String>();
		private List<String> _artNetIpAllowList = new List<String>();
		private List<String> _artNetIpDenyList = new List<String>();

		/// <summary>
		/// Raised synchronously on the thread that calls a setter, with no marshalling to another
		/// thread.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Muss gesetzt werden, wenn eine Eigenschaft verändert wird.
		/// </summary>
		/// <param name="propertyName">Name der maßgeblichen Eigenschaft.</param>
		[NotifyPropertyChangedInvocator]
		private void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The null-conditional call reads the delegate once, so a handler removed on another
			// thread between check and call cannot cause a NullReferenceException. With no
			// subscribers, nothing happens.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Ruft die deaktivierten ENET-Interfaces der Sympholight ab oder legt sie fest.
		/// </summary>
		[XmlArrayItem("Address")]
		[XmlArray("EnetInterfaces")]
		public List<String> DisabledEnetIpAddresses
		{
			get { return _disabledEnetIpAddresses; }
			set
			{
				_disabledEnetIpAddresses = value;
				// The string must equal the property name, since listeners compare it with the
				// member they observe. Every setter raises the event even when the value is
				// unchanged.
				OnPropertyChanged("DisabledEnetIpAddresses");
			}
		}

		/// <summary>
		/// Ruft die aktivierten ENET-Interfaces der Sympholight ab oder legt sie fest.
		/// </summary>
		[XmlIgnore]
		public List<String> EnabledEnetIpAddresses
		{
			get { return _enabledEnetIpAddresses; }
			set
			{
				_enabledEnetIpAddresses = value;
				OnPropertyChanged("EnabledEnetIpAddresses");
			}
		}

		/// <summary>
		/// Each call returns a new array, so a caller that edits it does not change this
		/// configuration.
		/// </summary>
		[XmlIgnore]
		String[] ISympholightConfiguration.DisabledEnetIpAddresses => _disabledEnetIpAddresses.ToArray();

		[XmlIgnore]
		String[] ISympholightConfiguration.EnabledEnetIpAddresses => _enabledEnetIpAddresses.ToArray();

		/// <summary>
		/// Ruft den Namen dieser Sympholight Instanz ab oder legt ihn fest.
		/// </summary>
		[XmlElement("LocalName")]
		public String Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Ruft ab, oder legt fest, ob die Laufzeitbibliothek versuchen darf, Symphobjekte parallel zu evaluieren.
		/// </summary>
		[XmlElement]
		public Boolean ExtendedMultiThreading
		{
			get { return _extendedMultiThreading; }
			set
			{
				_extendedMultiThreading = value;
				OnPropertyChanged("ExtendedMultiThreading");
			}
		}

		[XmlElement]
		public Int32 MinimumRenderedFunctionsPerCore
		{
			get { return _minimumRenderedFunctionsPerCore; }
			set
			{
				_minimumRenderedFunctionsPerCore = value;
				OnPropertyChanged("MinimumRenderedFunctionsPerCore");
			}
		}

		[XmlElement]
		public Int32 MaximumRenderedFunctionsPerCore
		{
			get { return _maximumRenderedFunctionsPerCore; }
			set
			{
				_maximumRenderedFunctionsPerCore = value;
				OnPropertyChanged("MaximumRenderedFunctionsPerCore");
			}
		}

		/// <summary>
		/// Gibt an ob (<c>true</c>) oder nicht (<c>false</c>) die modernere Skriptengine genutzt werden soll.
		/// </summary>
		[XmlElement]
		public Boolean UsesNewEngine
		{
			get { return _usesNewEngine; }
			set
			{
				_usesNewEngine = value;
				OnPropertyChanged("UsesNewEngine");
			}
		}

		/// <summary>
		/// Ruft die eindeutige Instanz-ID ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Guid InstanceId
		{
			get { return _instanceId; }
			set
			{
				_instanceId = value;
				OnPropertyChanged("InstanceId");
			}
		}

		/// <summary>
		/// Ruft die Komfortmodell-Aktualisierungsrate in FPS ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Byte EngineFps
		{
			get { return _engineFps; }
			set
			{
				_engineFps = value;
				OnPropertyChanged("EngineFps");
			}
		}

		/// <summary>
		/// Ruft ab oder legt fest, ob die Konfigurations-Webconsole für Nutzer erreichbar ist.
		/// </summary>
		[XmlElement("WebserverEnabled")]
		public Boolean IsWebserverEnabled
		{
			get { return _webserverEnabled; }
			set
			{
				_webserverEnabled = value;
				OnPropertyChanged("IsWebserverEnabled");
			}
		}

		/// <summary>
		/// Ruft die die IP-Adresse für den Zugriff auf die Konfigurations-Webconsole ab oder legt sie fest.
		/// </summary>
		[XmlElement("WebserverInterface")]
		public String WebserverIpAddress
		{
			get { return _webserverIpAddress; }
			set
			{
				_webserverIpAddress = value;
				OnPropertyChanged("WebserverIpAddress");
			}
		}

		/// <summary>
		/// Ruft den Port für den Zugriff auf die Konfigurations-Webconsole ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public Int32 WebserverPort
		{
			get { return _webserverPort; }
			set
			{
				_webserverPort = value;
				OnPropertyChanged("WebserverPort");
			}
		}

		/// <summary>
		/// <para>Ruft den Namen des Benutzers ab, der für den Zugriff auf die Konfigurations-Webconsole verwendet wird, oder legt ihn fest.</para>
		/// <para>Der Benutzername lautet standardmäßig <c>webconfig</c>.</para>
		/// </summary>
		[XmlElement("ConfigurationUser")]
		public String Username
		{
			get { return _username; }
			set
			{
				_username = value;
				OnPropertyChanged("Username");
			}
		}

		/// <summary>
		/// <para>Ruft das Kennwort des Benutzers ab, der für den Zugriff auf die Konfigurations-Webconsole verwendet wird, oder legt es fest.</para>
		/// <para>Standardmäßig ist das Kennwort leer.</para>
		/// </summary>
		[XmlElement("ConfigurationPassword")]
		public String Password
		{
			get { return _password; }
			set
			{
				_password = value;
				OnPropertyChanged("Password");
			}
		}

		/// <summary>
		/// Ruft ab, oder legt fest, ob beim Starten des Programms das letzte genutzte Projekt automatisch geladen werden soll.
		/// </summary>
		[XmlElement("AutoRestoreShow")]
		public Boolean IsAutoRestoreProjectEnabled
		{
			get { return _isAutoRestoreProjectEnabled; }
			set
			{
				_isAutoRestoreProjectEnabled = value;
				OnPropertyChanged("IsAutoRestoreProjectEnabled");
			}
		}

		/// <summary>
		/// Ruft den Intervall fuer einen automatischen Speichervorgang ab, oder legt ihn fest.
		/// </summary>
		public Int32 AutoSaveInterval
		{
			// This public read/write property has no XmlElement attribute but is still serialized,
			// under its own name. The same holds for the static file webserver settings and for
			// IsAvailableControllersIdentifyModeEnabled.
			get { return _autoSaveInterval; }
			set
			{
				_autoSaveInterval = value;
				OnPropertyChanged("AutoSaveInterval");
			}
		}

		/// <summary>
		/// Ruft ab, oder legt fest, ob der integrierte Webserver statische Dateien hostet.
		/// </summary>
		public Boolean IsStaticFileHostingEnabled
		{
			get { return _isStaticFileHostingEnabled; }
			set
			{
				_isStaticFileHostingEnabled = value;
				OnPropertyChanged("IsStaticFileHostingEnabled");
			}
		}

		/// <summary>
		/// Ruft den Webserver-Port ab, oder legt ihn fest.
		/// </summary>
		public Int32 StaticFileWebserverPort
		{
			get { return _staticFileWebserverPort; }
			set
			{
				_staticFileWebserverPort = value;
				OnPropertyChanged("StaticFileWebserverPort");
			}
		}

		/// <summary>
		/// Ruft den Benutzernamen des Webservers ab, oder legt ihn fest.
		/// </summary>
		public String StaticFileWebserverUsername
		{
			get { return _staticFileWebserverUsername; }
			set
			{
				_staticFileWebserverUsername = value;
				OnPropertyChanged("StaticFileWebserverUsername");
			}
		}

		/// <summary>
		/// Ruft das Passwort des Webservers ab, oder legt es fest.
		/// </summary>
		public String StaticFileWebserverPassword
		{
			get { return _staticFileWebserverPassword; }
			set
			{
				_staticFileWebserverPassword = value;
				OnPropertyChanged("StaticFileWebserverPassword");
			}
		}

		/// <summary>
		/// Ruft ab, oder legt fest, ob beim Starten des Programms die automatische Node-Replacement-Erkennung aktiviert werden soll.
		/// </summary>
		[XmlElement("AutomaticNodeReplacementModeOnStartup")]
		public Boolean IsAutomaticNodeReplacementEnabled
		{
			get { return _isAutomaticNodeReplacementEnabled; }
			set
			{
				_isAutomaticNodeReplacementEnabled = value;
				OnPropertyChanged("IsAutomaticNodeReplacementEnabled");
			}
		}

		/// <summary>
		/// Ruft ab, oder legt fest, ob das EBUS-Debugging aktiviert ist.
		/// </summary>
		[XmlElement]
		public Boolean IsEbusDebuggingEnabled
		{
			get { return _isEbusDebuggingEnabled; }
			set
			{
				_isEbusDebuggingEnabled = value;
				OnPropertyChanged("IsEbusDebuggingEnabled");
			}
		}

		/// <summary>
		/// Ruft das globale astronomische Ereignis ab oder legt es fest.
		/// </summary>
		[XmlElement]
		public AstronomicEvent DefaultAstronomicEvent
		{
			get { return _defaultAstronomicEvent; }
			set
			{
				_defaultAstronomicEvent = value;
				OnPropertyChanged("DefaultAstronomicEvent");
			}
		}

		/// <summary>
		/// Ruft die globale Dämmerungs-Konfiguration ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Twilight DefaultAstronomicTwilight
		{
			get { return _defaultAstronomicTwilight; }
			set
			{
				_defaultAstronomicTwilight = value;
				OnPropertyChanged("DefaultAstronomicTwilight");
			}
		}

		/// <summary>
		/// Ruft den Namen des astronomischen Orts ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public String DefaultAstronomicLocationName
		{
			get { return _defaultAstronomicLocationName; }
			set
			{
				_defaultAstronomicLocationName = value;
				OnPropertyChanged("DefaultAstronomicLocationName");
			}
		}

		/// <summary>
		/// Ruft die Länder-Beschreibung des astronomischen Orts ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public String DefaultAstronomicLocationCountry
		{
			get { return _defaultAstronomicLocationCountry; }
			set
			{
				_defaultAstronomicLocationCountry = value;
				OnPropertyChanged("DefaultAstronomicLocationCountry");
			}
		}

		/// <summary>
		/// Ruft die Breitengrad-Grad-Komponente des astronomischen Orts ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Int64 DefaultAstronomicLatitudeDegrees
		{
			get { return _defaultAstronomicLatitudeDegrees; }
			set
			{
				_defaultAstronomicLatitudeDegrees = value;
				OnPropertyChanged("DefaultAstronomicLatitudeDegrees");
			}
		}

		/// <summary>
		/// Ruft die Breitengrad-Minuten-Komponente des astronomischen Orts ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Int64 DefaultAstronomicLatitudeMinutes
		{
			get { return _defaultAstronomicLatitudeMinutes; }
			set
			{
				_defaultAstronomicLatitudeMinutes = value;
				OnPropertyChanged("DefaultAstronomicLatitudeMinutes");
			}
		}

		/// <summary>
		/// Ruft das Breitengrad-Vorzeichen des astronomischen Orts ab oder legt es fest.
		/// </summary>
		[XmlElement]
		public LatitudeSign DefaultAstronomicLatitudeSign
		{
			get { return _defaultAstronomicLatitudeSign; }
			set
			{
				_defaultAstronomicLatitudeSign = value;
				OnPropertyChanged("DefaultAstronomicLatitudeSign");
			}
		}

		/// <summary>
		/// Ruft die Längengrad-Grad-Komponente des astronomischen Orts ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Int64 DefaultAstronomicLongitudeDegrees
		{
			get { return _defaultAstronomicLongitudeDegrees; }
			set
			{
				_defaultAstronomicLongitudeDegrees = value;
				OnPropertyChanged("DefaultAstronomicLongitudeDegrees");
			}
		}

		/// <summary>
		/// Ruft die Längengrad-Minuten-Komponente des astronomischen Orts ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Int64 DefaultAstronomicLongitudeMinutes
		{
			get { return _defaultAstronomicLongitudeMinutes; }
			set
			{
				_defaultAstronomicLongitudeMinutes = value;
				OnPropertyChanged("DefaultAstronomicLongitudeMinutes");
			}
		}

		/// <summary>
		/// Ruft das Längengrad-Vorzeichen des astronomischen Orts ab oder legt es fest.
		/// </summary>
		[XmlElement]
		public LongitudeSign DefaultAstronomicLongitudeSign
		{
			get { return _defaultAstronomicLongitudeSign; }
			set
			{
				_defaultAstronomicLongitudeSign = value;
				OnPropertyChanged("DefaultAstronomicLongitudeSign");
			}
		}

		/// <summary>
		/// Ruft die Zeitverschiebung für das astronomische Ereignis ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Int64 DefaultAstronomicTimeOffset
		{
			get { return _defaultAstronomicTimeOffset; }
			set
			{
				_defaultAstronomicTimeOffset = value;
				OnPropertyChanged("DefaultAstronomicTimeOffset");
			}
		}

		/// <summary>
		/// Ruft den spätesten Start-Versatz für das astronomische Ereignis ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public Int64 DefaultAstronomicLatestStartOffset
		{
			get { return _defaultAstronomicLatestStartOffset; }
			set
			{
				_defaultAstronomicLatestStartOffset = value;
				OnPropertyChanged("DefaultAstronomicLatestStartOffset");
			}
		}

		/// <summary>
		/// Ruft den Namen der Zeitzone ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public String DefaultAstronomicTimeZoneStandardName
		{
			get { return _defaultAstronomicTimeZoneStandardName; }
			set
			{
				_defaultAstronomicTimeZoneStandardName = value;
				OnPropertyChanged("DefaultAstronomicTimeZoneStandardName");
			}
		}

		/// <summary>
		/// Ruft den Anzeige-Namen der Zeitzone ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public String DefaultAstronomicTimeZoneDisplayName
		{
			get { return _defaultAstronomicTimeZoneDisplayName; }
			set
			{
				_defaultAstronomicTimeZoneDisplayName = value;
				OnPropertyChanged("DefaultAstronomicTimeZoneDisplayName");
			}
		}

		/// <summary>
		/// Ruft den Anzeige-Namen der Zeitzone bei aktiver Sommerzeit ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public String DefaultAstronomicTimeZoneDayLightName
		{
			get { return _defaultAstronomicTimeZoneDayLightName; }
			set
			{
				_defaultAstronomicTimeZoneDayLightName = value;
				OnPropertyChanged("DefaultAstronomicTimeZoneDayLightName");
			}
		}

		/// <summary>
		/// Ruft die maximale Aufbewahrungsdauer für Logdateien ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public Int32 MaximumLogFileAge
		{
			get { return _maximumLogFileAge; }
			set
			{
				_maximumLogFileAge = value;
				OnPropertyChanged("MaximumLogFileAge");
			}
		}

		/// <summary>
		/// Ruft den Index der aktuellen Zeitzone ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public Int32 TimezoneIndex
		{
			get { return _timezoneIndex; }
			set
			{
				_timezoneIndex = value;
				OnPropertyChanged("TimezoneIndex");
			}
		}

		[XmlElement]
		public Boolean CooperationEnabled
		{
			get { return _cooperationEnabled; }
			set
			{
				_cooperationEnabled = value;
				OnPropertyChanged("CooperationEnabled");
			}
		}

		/// <summary>
		/// Ruft ab, ob die Sympholight Core all ihre Logausgaben in Dateien speichert.
		/// </summary>
		[XmlElement]
		public Boolean LogDebugToFile
		{
			get { return _logDebugToFile; }
			set
			{
				_logDebugToFile = value;
				OnPropertyChanged("LogDebugToFile");
			}
		}

		[XmlElement]
		public String NtpServer
		{
			get { return _ntpServer; }
			set
			{
				_ntpServer = value;
				OnPropertyChanged("NtpServer");
			}
		}

		/// <summary>
		/// Minutes between synchronizations with the time server.
		/// </summary>
		[XmlElement]
		public Int32 NtpSynchronizationInterval
		{
			get { return _ntpSynchronizationInterval; }
			set
			{
				_ntpSynchronizationInterval = value;
				OnPropertyChanged("NtpSynchronizationInterval");
			}
		}

		/// <summary>
		/// Ruft die Datensammlungs-Parameter ab oder legt sie fest.
		/// </summary>
		[XmlElement]
		public String DataCollectionConfiguration
		{
			get { return _dataCollectionConfiguration; }
			set
			{
				_dataCollectionConfiguration = value;
				OnPropertyChanged("DataCollectionConfiguration");
			}
		}

		[XmlElement("BackupEnabled")]
		public Boolean IsBackupEnabled
		{
			get { return _isBackupEnabled; }
			set
			{
				_isBackupEnabled = value;
				OnPropertyChanged("IsBackupEnabled");
			}
		}

		[XmlElement("BackupIsMaster")]
		public Boolean IsBackupMaster
		{
			get { return _isBackupMaster; }
			set
			{
				_isBackupMaster = value;
				OnPropertyChanged("IsBackupMaster");
			}
		}

		[XmlElement]
		public Int32 BackupPort
		{
			get { return _backupPort; }
			set
			{
				_backupPort = value;
				OnPropertyChanged("BackupPort");
			}
		}

		[XmlElement("BackupShowFile")]
		public String BackupProjectFilePath
		{
			get { return _backupProjectFilePath; }
			set
			{
				_backupProjectFilePath = value;
				OnPropertyChanged("BackupProjectFilePath");
			}
		}

		[XmlElement]
		public String BackupPartnerAddress
		{
			get { return _backupPartnerAddress; }
			set
			{
				_backupPartnerAddress = value;
				OnPropertyChanged("BackupPartnerAddress");
			}
		}

		/// <summary>
		/// Konfiguriert, ob die Identifizier-Funktion von Controllern von außen aktiviert werden kann.
		/// </summary>
		public Boolean IsAvailableControllersIdentifyModeEnabled
		{
			get { return _isAvailableControllersIdentifyModeEnabled; }
			set
			{
				_isAvailableControllersIdentifyModeEnabled = value;
				OnPropertyChanged("IsAvailableControllersIdentifyModeEnabled");
			}
		}

		/// <summary>
		/// Konfiguriert die Diretkory, welche vom Userspace zu Datenablage verwendet wird.
		/// </summary>
		[XmlElement]
		public String UserStorageDirectory
		{
			get { return _userStorageDirectory; }
			set
			{
				_userStorageDirectory = value;
				OnPropertyChanged("UserStorageDirectory");
			}
		}

		/// <summary>
		/// Ruft den von der Laufzeit zu nutzenden Datenbank-Endpunkt ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public String DatabaseAddress
		{
			get { return _databaseAddress; }
			set
			{
				_databaseAddress = value;
				OnPropertyChanged("DatabaseAddress");
			}
		}

		/// <summary>
		/// Ruft das Datenbank-Passwort ab oder legt es fest, in verschlüsselter Form. Klartext kommt in die <see cref="SetDatabasePassword"/>- und <see cref="GetDatabasePassword"/>-Funktion.
		/// </summary>
		[XmlElement]
		public String DatabasePassword
		{
			// GetDatabasePassword decrypts whatever is stored here. A value assigned directly must
			// already be in the form EncryptString produces.
			get { return _databasePassword; }
			set
			{
				_databasePassword = value;
				OnPropertyChanged("DatabasePassword");
			}
		}

		/// <summary>
		/// Ruft den von der Laufzeit zu nutzenden Datenbank-Endpunkt-Port ab oder legt ihn fest.
		/// </summary>
		[XmlElement]
		public Int32 DatabasePort
		{
			get { return _databasePort; }
			set
			{
				_databasePort = value;
				OnPropertyChanged("DatabasePort");
			}
		}

		/// <summary>
		/// Ruft ab, oder legt fest, ob die Datenbank-Verbindung ein SSL-Wrapping nutzen muss.
		/// </summary>
		[XmlElement]
		public Boolean DatabaseUseSsl
		{
			get { return _databaseUseSsl; }
			set
			{
				_databaseUseSsl = value;
				OnPropertyChanged("DatabaseUseSsl");
			}
		}

		[XmlElement]
		public Boolean EnableRestHttp
		{
			get { return _enableRestHttp; }
			set
			{
				_enableRestHttp = value;
				OnPropertyChanged("EnableRestHttp");
			}
		}

		[XmlElement]
		public Boolean EnableRestHttps
		{
			get { return _enableRestHttps; }
			set
			{
				_enableRestHttps = value;
				OnPropertyChanged("EnableRestHttps");
			}
		}

		[XmlElement]
		public Boolean UseOwnSslCertificate
		{
			get { return _useOwnSslCertificate; }
			set
			{
				_useOwnSslCertificate = value;
				OnPropertyChanged("UseOwnSslCertificate");
			}
		}

		[XmlElement]
		public String SslCertificateFilename
		{
			get { return _sslCertificateFilename; }
			set
			{
				_sslCertificateFilename = value;
				OnPropertyChanged("SslCertificateFilename");
			}
		}

		[XmlElement]
		public String SslCertificatePassword
		{
			// GetSslCertificatePassword decrypts whatever is stored here, so a value assigned
			// directly must already be in encrypted form.
			get { return _sslCertificatePassword; }
			set
			{
				_sslCertificatePassword = value;
				OnPropertyChanged("SslCertificatePassword");
			}
		}

		[XmlElement]
		public String DataHubServer
		{
			get { return _dataHubServer; }
			set
			{
				_dataHubServer = value;
				OnPropertyChanged("DataHubServer");
			}
		}

		[XmlElement]
		public String DataHubUsername
		{
			get { return _dataHubUsername; }
			set
			{
				_dataHubUsername = value;
				OnPropertyChanged("DataHubUsername");
			}
		}

		[XmlElement]
		public String DataHubPassword
		{
			get { return _dataHubPassword; }
			set
			{
				_dataHubPassword = value;
				OnPropertyChanged("DataHubPassword");
			}
		}

		#region Art-Net Konfiguration

		[XmlElement]
		public Boolean ArtNetEnabled
		{
			get { return _artNetEnabled; }
			set
			{
				_artNetEnabled = value;
				OnPropertyChanged("ArtNetEnabled");
			}
		}

		[XmlElement]
		public Boolean ArtNetSync
		{
			get { return _artNetSync; }
			set
			{
				_artNetSync = value;
				OnPropertyChanged("ArtNetSync");
			}
		}

		[XmlElement]
		public Boolean ArtNetUseOptimizedTiming
		{
			get { return _artNetUseOptimizedTiming; }
			set
			{
				_artNetUseOptimizedTiming = value;
				OnPropertyChanged("ArtNetUseOptimizedTiming");
			}
		}

		[XmlArray("ArtNetMacAllowList")]
		[XmlArrayItem("Mac")]
		public List<String> ArtNetMacAllowList
		{
			get { return _artNetMacAllowList; }
			set
			{
				_artNetMacAllowList = value;
				OnPropertyChanged("ArtNetMacAllowList");
			}
		}

		[XmlArray("ArtNetMacDenyList")]
		[XmlArrayItem("Mac")]
		public List<String> ArtNetMacDenyList
		{
			get { return _artNetMacDenyList; }
			set
			{
				_artNetMacDenyList = value;
				OnPropertyChanged("ArtNetMacDenyList");
			}
		}

		[XmlArray("ArtNetIpAllowList")]
		[XmlArrayItem("Address")]
		public List<String> ArtNetIpAllowList
		{
			get { return _artNetIpAllowList; }
			set
			{
				_artNetIpAllowList = value;
				OnPropertyChanged("ArtNetIpAllowList");
			}
		}

		[XmlArray("ArtNetIpDenyList")]
		[XmlArrayItem("Address")]
		public List<String> ArtNetIpDenyList
		{
			get { return _artNetIpDenyList; }
			set
			{
				_artNetIpDenyList = value;
				OnPropertyChanged("ArtNetIpDenyList");
			}
		}

		[XmlElement]
		public String ArtNetDefaultInterface
		{
			get { return _artNetDefaultInterface; }
			set
			{
				_artNetDefaultInterface = value;
				OnPropertyChanged("ArtNetDefaultInterface");
			}
		}

		[XmlIgnore]
		String[] ISympholightConfiguration.ArtNetMacAllowList => _artNetMacAllowList.ToArray();

		[XmlIgnore]
		String[] ISympholightConfiguration.ArtNetMacDenyList => _artNetMacDenyList.ToArray();

		[XmlIgnore]
		String[] ISympholightConfiguration.ArtNetIpAllowList => _artNetIpAllowList.ToArray();

		[XmlIgnore]
		String[] ISympholightConfiguration.ArtNetIpDenyList => _artNetIpDenyList.ToArray();

		#endregion

		#region sACN Konfiguration

		[XmlElement]
		public Boolean SacnEnabled
		{
			get { return _sacnEnabled; }
			set
			{
				_sacnEnabled = value;
				OnPropertyChanged("SacnEnabled");
			}
		}

		[XmlElement]
		public Boolean SacnUseOptimizedTiming
		{
			get { return _sacnUseOptimizedTiming; }
			set
			{
				_sacnUseOptimizedTiming = value;
				OnPropertyChanged("SacnUseOptimizedTiming");
			}
		}

		[XmlElement]
		public String SacnLocalInterface
		{
			get { return _sacnLocalInterface; }
			set
			{
				_sacnLocalInterface = value;
				OnPropertyChanged("SacnLocalInterface");
			}
		}

		#endregion
		#region Dateien

		/// <summary>
		/// Wird ausgelöst, wenn eine der Konfigurationen der Sympholight aktualisiert wird.
		/// </summary>
		public event EventHandler ConfigurationChanged;

		/// <summary>
		/// Erstellt eine neue Instanz des <see cref="SympholightConfiguration"/> aus einem XML-Stream.
		/// </summary>
		/// <param name="xmlStream">Stream, aus dem die Konfiguration gelesen wird.</param>
		/// <returns>Die gelesene Konfiguration oder <c>null</c> im Fehlerfall.</returns>
		public static ISympholightConfigurationInternal FromXml(Stream xmlStream)
		{
			try
			{
				// A new serializer is built per call. The XmlSerializer(Type) constructor reuses
				// its generated serialization assembly across instances, so repeated loads do not
				// regenerate it.
				var serializer = new XmlSerializer(typeof (SympholightConfiguration));
				// With CheckCharacters set to false, the reader accepts characters outside the XML
				// character range instead of failing on them.
				using (var xmlReader = XmlReader.Create(xmlStream, new XmlReaderSettings{CheckCharacters = false}))
				{
					// XmlSerializer skips elements the type does not declare instead of failing. A
					// file with extra elements still loads.
					return (SympholightConfiguration) (serializer.Deserialize(xmlReader));
				}
			}
			catch
			{
				// Every failure ends here: an unreadable stream, malformed XML or an element value
				// that does not fit its property type. Callers get null and no error detail.
				return null;
			}
		}

		/// <summary>
		/// Speichert diese <see cref="SympholightConfiguration"/> in den angegebenen Stream.
		/// </summary>
		/// <param name="xmlStream">Stream der die Konfiguration speichern soll.</param>
		public void SaveToXml(Stream xmlStream)
		{
			// ConfigurationChanged is raised only after the whole document has been serialized and
			// flushed. Listeners never get a notification for a write that threw.
			var serializer = new XmlSerializer(typeof (SympholightConfiguration));
			serializer.Serialize(xmlStream, this);
			xmlStream.Flush();
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);

			try
			{
				// On Unix, /bin/sync asks the OS to write cached data to storage after the flush
				// above. Process.Start returns without waiting for sync to finish. A failure to
				// start it is ignored, so a save that has already completed is not reported as
				// failed.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
				{
					Process.Start("/bin/sync");
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Speichert diese <see cref="ISympholightConfigurationInternal"/> in der Konfigurationsdatei auf der Platte.
		/// </summary>
		/// <param name="pathHelper">Pfadauflösungs-Werkzeug.</param>
		/// <returns>Null bei Erfolg, Fehlermeldung im Fehlerfall.</returns>
		public string SaveToFile(IPathHelper pathHelper)
		{
			try
			{
				// FileMode.Create truncates an existing settings file as soon as it is opened,
				// before any new content is written. FileShare.Read lets other readers open the
				// file while it is being written.
				using (var fs = new FileInfo(pathHelper.GetPath(RootPathKind.Document, VersionedPath.LocalUser, Strings.Settings.File)).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					SaveToXml(fs);
				}
			}
			catch (Exception x)
			{
				// Errors are returned as text rather than thrown, and null means success. This
				// also covers exceptions thrown by ConfigurationChanged handlers, since SaveToXml
				// raises that event.
				return "File write error: " + x.Message;
			}

			return null; //success
		}

		#endregion

		/// <summary>
		/// Gibt die Adresse des Backup-Partners aus dem <see cref="BackupPartnerAddress"/>-Feld als <see cref="IPAddress"/> zurück.
		/// </summary>
		/// <returns>Die Adresse als <see cref="IPAddress"/>. Sollte die Adresse aus dem <see cref="BackupPartnerAddress"/>-Feld nicht gültig sein, wird <see cref="IPAddress.Any"/> zurückgegeben.</returns>
		public IPAddress GetBackupPartnerAddress()
		{
			IPAddress returnValue;
			// TryParse accepts only IPv4 or IPv6 literals, never host names. Null or empty input
			// also fails.
			if (!IPAddress.TryParse(BackupPartnerAddress, out returnValue))
			{
				returnValue = new IPAddress(0);
			}

			return returnValue;
		}

		/// <summary>
		/// Setzt das Datenbank-Passwort über <see cref="EncryptionExtensions"/> so, dass das Rohwert-Passwort später auch aus einer Konfigurationsdatei ausgelesen werden kann.
		/// </summary>
		/// <param name="clearTextPassword">Das Datenbank-Passwort im Klartext.</param>
		public void SetDatabasePassword(String clearTextPassword)
		{
			// The key here must match the one in GetDatabasePassword. Changing either one leaves
			// passwords already saved in settings files undecryptable by this code.
			DatabasePassword = EncryptionExtensions.EncryptString(clearTextPassword, "<encryption-key>");
		}

		/// <summary>
		/// Ruft das Datenbank-Passwort im Klartext ab, das über <see cref="EncryptionExtensions"/> verschlüsselt wurde.
		/// </summary>
		/// <returns>Das Passwort im Klartext.</returns>
		public String GetDatabasePassword()
		{
			return EncryptionExtensions.DecryptString(DatabasePassword, "<encryption-key>");
		}

		/// <summary>
		/// Setzt das SSL-Zertifikats-Passwort über <see cref="EncryptionExtensions"/> so, dass das Rohwert-Passwort später auch aus einer Konfigurationsdatei ausgelesen werden kann.
		/// </summary>
		/// <param name="clearTextPassword">Das SSL-Zertifikats-Passwort im Klartext.</param>
		public void SetSslCertificatePassword(String clearTextPassword)
		{
			// This key must match the one in GetSslCertificatePassword, for the same reason as the
			// database password.
			SslCertificatePassword = EncryptionExtensions.EncryptString(clearTextPassword, "<encryption-key>");
		}

		/// <summary>
		/// Ruft das SSL-Zertifikats-Passwort im Klartext ab, das über <see cref="EncryptionExtensions"/> verschlüsselt wurde.
		/// </summary>
		/// <returns>Das Passwort im Klartext.</returns>
		public String GetSslCertificatePassword()
		{
			return EncryptionExtensions.DecryptString(SslCertificatePassword, "<encryption-key>");
		}
	}
}

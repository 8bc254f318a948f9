/*
 * Pairs this unit with a partner unit over ENet so that a slave can take over the show if the
 * master disappears. Its state lives in registered attributes, and their change events drive the
 * flow. Enabling sets Connecting. A partner that passes the checks in GetProblemWithSlave sets
 * ConnectionEstablished, which moves the status to Connected. On non-core hardware a master then
 * uploads its show after a 5 s delay, retrying up to three times. A slave that loses its master,
 * or never finds it within 60 s while holding a backup file, goes to Timeout. After 30 s more it
 * loads the backup show and enters Backup.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Timers;
using Autofac;
using Torverex.Base.Events;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using log4net;
using SympholightCore.AppConfiguration;
using SympholightCore.ENet.Management;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Utils;

namespace SympholightCore.Backup
{
	public class BackupManager : AttributedElementBase, IBackupManager
	{
		/// <summary>
		/// Technical progress goes to _log; problems meant for the operator, such as failed checks
		/// or missing files, go to the separate "BusinessLog" logger.
		/// </summary>
		private readonly ILog _log = LogManager.GetLogger("SympholightCore.Backup", "BackupManager");
		private readonly ILog _businessLog = LogManager.GetLogger("BusinessLog", "BackupManager");
		private readonly IENetSympholightDataProvider _enetManager;
		private readonly IShowFileTransferUtil _showFileTransferUtil;
		private readonly ISympholightConfigurationInternal _configuration;
		private readonly ShowFileManager _showFileManager;
		private readonly PathHelper _pathHelper;
		private readonly ISynchronizationTarget _synchronizationTarget;
		/// <summary>
		/// One-shot timer, started on entering Timeout. When it elapses, StartBackupThread restores
		/// the backup show.
		/// </summary>
		private readonly Timer _connectionTimeoutTimer;
		/// <summary>
		/// One-shot delay before each upload attempt. It is restarted for every retry after a
		/// failed transfer.
		/// </summary>
		private readonly Timer _uploadAttemptTimer;
		/// <summary>
		/// One-shot wait for a slave that sees no partner while Connecting. It is stopped once the
		/// status becomes Connected or UploadPending.
		/// </summary>
		private readonly Timer _updateTimer;
		private readonly IAttributeAccessor<bool> _enabledAttribute;
		private readonly IAttributeAccessor<bool> _isMasterAttribute;
		private readonly IAttributeAccessor<string> _showFileAttribute;
		private readonly IAttributeAccessor<IPAddress> _slaveAddressAttribute;
		private readonly IAttributeAccessor<bool> _connectionEstablishedAttribute;
		private readonly IAttributeAccessor<BackupStatus> _statusAttribute;

		/// <summary>
		/// Counts failed transfers since the last start. Failures 1 to 3 each schedule a retry; the
		/// fourth sets Error.
		/// </summary>
		private int _uploadRetryCounter;
		/// <summary>
		/// Identifier of the accepted partner. DeviceLost compares against it, and it is Guid.Empty
		/// while no partner is accepted.
		/// </summary>
		private Guid _partnerGuid;

		public BackupManager(ILifetimeScope scope, IENetSympholightDataProvider enetManager, IShowFileTransferUtil showFileTransferUtil, 
			ISympholightConfigurationInternal configuration, ShowFileManager showFileManager, PathHelper pathHelper,
			ISynchronizationTarget synchronizationTarget)
			: base(scope)
		{
			_enetManager = enetManager;
			_showFileTransferUtil = showFileTransferUtil;
			_configuration = configuration;
			_showFileManager = showFileManager;
			_pathHelper = pathHelper;
			_synchronizationTarget = synchronizationTarget;

			_enabledAttribute = RegisterAttribute<bool>("Enabled", false);
			_isMasterAttribute = RegisterAttribute<bool>("IsMaster", false);
			_showFileAttribute = RegisterAttribute<string>("ShowFile", string.Empty);
			// PartnerAddress is stored under the attribute name "SlaveAddress" whether this unit
			// is master or slave.
			_slaveAddressAttribute = RegisterAttribute<IPAddress>("SlaveAddress", null);
			_connectionEstablishedAttribute = RegisterAttribute<bool>("ConnectionEstablished", false);
			_statusAttribute = RegisterAttribute<BackupStatus>("Status", BackupStatus.Disabled);

			_enetManager.DeviceFound += DeviceFound;
			_enetManager.DeviceLost += DeviceLost;

			_enabledAttribute.Changed += OnEnabledChanged;
			_connectionEstablishedAttribute.Changed += UpdateConnectionState;
			_statusAttribute.Changed += OnStatusChanged;

			_showFileTransferUtil.ShowTransferSuccess += ShowUploadSuccessful;
			_showFileTransferUtil.ShowTransferFailed += ShowTransferAbort;
			// All three timers use AutoReset = false, so each Start yields a single Elapsed.
			// Elapsed runs on a thread-pool thread, not the caller's.
			_connectionTimeoutTimer = new Timer(30000) { AutoReset = false };
			_connectionTimeoutTimer.Elapsed += StartBackupThread;
			_uploadAttemptTimer = new Timer(5000) { AutoReset = false };
			_uploadAttemptTimer.Elapsed += StartUpload;
			_updateTimer = new Timer(60000) { AutoReset = false };
			_updateTimer.Elapsed += TimeoutElapsed;
		}

		public bool Enabled
		{
			get { return _enabledAttribute.Value; }
			set { _enabledAttribute.Value = value; }
		}

		public bool IsMaster
		{
			get { return _isMasterAttribute.Value; }
			set { _isMasterAttribute.Value = value; }
		}

		public string ShowFile
		{
			get { return _showFileAttribute.Value; }
			set { _showFileAttribute.Value = value; }
		}

		public IPAddress PartnerAddress
		{
			get { return _slaveAddressAttribute.Value; }
			set { _slaveAddressAttribute.Value = value; }
		}

		public bool ConnectionEstablished
		{
			get { return _connectionEstablishedAttribute.Value; }
			// Only the internal handlers change this; a change raises UpdateConnectionState.
			private set { _connectionEstablishedAttribute.Value =  value; }
		}

		public BackupStatus Status
		{
			get { return _statusAttribute.Value; }
			private set { _statusAttribute.Value = value; }
		}

		/// <summary>
		/// True if either this unit or the partner reports CoreB1/CoreE1 hardware. It selects the
		/// backup folder layout and suppresses show uploads.
		/// </summary>
		public bool IsCorePlatform
		{
			get
			{
				if (_enetManager.HardwareBase == SympholightHardwareBase.CoreB1 ||
				    _enetManager.HardwareBase == SympholightHardwareBase.CoreE1)
					return true;

				IManagedENetInterface device = GetDevice();

				if (device != null)
				{
					var hardwareBase = device.Device.DeviceConfiguration.GetPropertyValue<SympholightHardwareBase>(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);
					if (hardwareBase == SympholightHardwareBase.CoreB1 ||
					    hardwareBase == SympholightHardwareBase.CoreE1)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Base name of the backup file, looked up as Backup.edl or Backup.archive on non-core
		/// hardware.
		/// </summary>
		public static string BackupShowName { get { return "Backup"; }  }

		#region AttributeChanged EventHandling

		public event AttributeChangedEventHandler<bool> EnabledChanged
		{
			add { _enabledAttribute.Changed += value; }
			remove { _enabledAttribute.Changed -= value; }
		}

		public event AttributeChangedEventHandler<bool> IsMasterChanged
		{
			add { _isMasterAttribute.Changed += value; }
			remove { _isMasterAttribute.Changed -= value; }
		}

		public event AttributeChangedEventHandler<string> ShowFileChanged
		{
			add { _showFileAttribute.Changed += value; }
			remove { _showFileAttribute.Changed -= value; }
		}

		public event AttributeChangedEventHandler<IPAddress> SlaveAddressChanged
		{
			add { _slaveAddressAttribute.Changed += value; }
			remove { _slaveAddressAttribute.Changed -= value; }
		}

		public event AttributeChangedEventHandler<bool> ConnectionEstablishedChanged
		{
			add { _connectionEstablishedAttribute.Changed += value; }
			remove { _connectionEstablishedAttribute.Changed -= value; }
		}

		public event AttributeChangedEventHandler<BackupStatus> StatusChanged
		{
			add { _statusAttribute.Changed += value; }
			remove { _statusAttribute.Changed -= value; }
		}

		#endregion

		/// <summary>
		/// Both layouts sit under the versioned common application data path, in a folder named
		/// "BackupManager" (non-core) or "Backup" (core).
		/// </summary>
		public static string BuildBackupFolderPath(IPathHelper pathHelper, bool isCorePlatform)
		{
			if (!isCorePlatform)
				return pathHelper.GetPath(RootPathKind.CommonApplicationData, VersionedPath.VersionAndCatalog, new[] { "BackupManager" });

			return pathHelper.GetPath(RootPathKind.CommonApplicationData, VersionedPath.VersionAndCatalog, new[] { "Backup" });
		}

		/// <summary>
		/// Returns false without side effects unless enabled, connected and on non-core hardware.
		/// Otherwise it resets the retry count, and the upload begins when the 5 s timer elapses.
		/// </summary>
		public bool ReuploadShow()
		{
			if (Enabled && ConnectionEstablished && !IsCorePlatform)
			{
				Status = BackupStatus.UploadPending;
				_uploadRetryCounter = 0;
				_uploadAttemptTimer.Start();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Toggling raises OnEnabledChanged twice: the first change tears down timers and
		/// connection state, the second restarts from Connecting. A disabled manager is left as is.
		/// </summary>
		public void Reset()
		{
			if (Enabled)
			{
				Enabled = false;
				Enabled = true;
			}
		}

		/// <summary>
		/// For example, a connected master yields "Connected - Master".
		/// </summary>
		public string GetStatusString()
		{
			var master = IsMaster ? "Master" : "Slave";
			return string.Format("{0} - {1}", Status, master);
		}

		/// <summary>
		/// On success it re-enters Connecting, which makes OnStatusChanged look up the partner
		/// again. On failure the reason is logged and the status is left unchanged.
		/// </summary>
		public bool GiveControlBack()
		{
			IManagedENetInterface device = GetDevice();
			if (device == null)
			{
				_businessLog.Error("Backup show could not be uploaded. No device with partner address found.");
				return false;
			}

			string problem = GetProblemWithSlave(device);
			if (problem != null)
			{
				_businessLog.Error(problem);
				return false;
			}

			Status = BackupStatus.Connecting;
			return true;
		}

		/// <summary>
		/// Connection timed out (Only slaves are allowed to timeout)
		/// </summary>
		private void TimeoutElapsed(object source, ElapsedEventArgs e)
		{
		    // Only a slave may fall back to the backup show.
		    if (IsMaster)
		        return;

			// Without a backup file the slave stays in Connecting instead of timing out.
			string buckupShowPath = GetBackupShowPath();
			if (buckupShowPath == null)
				return;

            _log.InfoFormat("Slave timed out while waiting for connection with master ({0}s)", 30);
		    // Entering Timeout starts the 30 s connection timer in OnStatusChanged.
		    Status = BackupStatus.Timeout;
		}

		private void OnStatusChanged(object sender, AttributeChangedEventArgs<BackupStatus> e)
		{
			switch (e.NewValue)
			{
				case BackupStatus.Connected:
				case BackupStatus.UploadPending:
					_updateTimer.Stop();
					break;
				case BackupStatus.Connecting:
                    // A slave starts its connection attempt from a new show.
                    if (!IsMaster)
                        _showFileManager.CreateNewShow(false);
					// If the partner is already in the device list, it is checked here, since its
					// DeviceFound may have fired earlier. Otherwise only a slave starts the 60 s
					// wait, and a master waits for DeviceFound.
					var device = GetDevice();
					if (device != null)
						SetPartnerGuid(device);
					else if (!IsMaster)
					    _updateTimer.Start();
						break;
				// The connection timer gives the partner 30 s to return before the backup is
				// restored.
				case BackupStatus.Timeout:
					_connectionTimeoutTimer.Start();
					break;
			}
		}

		/// <summary>
		/// Path to the backup show file. Null if it does not exist.
		/// </summary>
		private string GetBackupShowPath()
		{
			// Non-core hardware checks fixed names and prefers .edl over .archive. Core hardware
			// takes the first file in the folder whose extension is exactly ".archive" or ".edl",
			// using case-sensitive ordinal comparison in Directory.GetFiles order.
			string backupFilePath = BuildBackupFolderPath(_pathHelper, IsCorePlatform);
			if (!IsCorePlatform)
			{
				string edlPath = Path.Combine(backupFilePath, BackupShowName + ".edl");
				if (File.Exists(edlPath))
					return edlPath;

				string archivePath = Path.Combine(backupFilePath, BackupShowName + ".archive");
				if (File.Exists(archivePath))
					return archivePath;
			}
			else
			{
				string [] fileEntries = Directory.GetFiles(backupFilePath);
				foreach (string fileName in fileEntries)
				{
					FileInfo fileInfo = new FileInfo(fileName);
					if (fileInfo.Extension.Equals(".archive") || fileInfo.Extension.Equals(".edl"))
						return fileName;
				}			
			}
			return null;
		}

		/// <summary>
		/// Runs when the 30 s connection timer elapses.
		/// </summary>
		private void StartBackupThread(object source, System.Timers.ElapsedEventArgs e)
		{
			string backupShowFile = GetBackupShowPath();
			if (backupShowFile == null)
			{
				_businessLog.Error("Backup show could not be uploaded. File does not exist.");
				Status = BackupStatus.Error;
				return;
			}

			_log.Info("Restoring backup.");
			// Loading happens through the synchronization target rather than on the timer thread.
			_synchronizationTarget.ExecuteSynchronized(() => _showFileManager.LoadFromFile(backupShowFile));
			// Once in Backup, DeviceFound ignores the partner, so a returning master does not
			// reconnect automatically.
			Status = BackupStatus.Backup;
		}
		
		private void ShowTransferAbort(object sender, MessageEventAgrs e)
		{
			_businessLog.Error(e.Message);
			_uploadRetryCounter++;
			// The counter is incremented first: values 1, 2 and 3 retry, and 4 ends in Error.
			if (_uploadRetryCounter <= 3)
			{
				Status = BackupStatus.UploadPending;
				_log.WarnFormat("Show could not be uploaded. Trying again (retry count: {0}).", _uploadRetryCounter);
				_uploadAttemptTimer.Start();
			}
			else
				Status = BackupStatus.Error;
		}

		private void ShowUploadSuccessful(object sender, EventArgs e)
		{
			_log.InfoFormat("Show was uploaded to {0}. Waiting until transfer is finished.", PartnerAddress);
			// Entering Connected stops the 60 s update timer through OnStatusChanged.
			Status = BackupStatus.Connected;
		}

		private void StartUpload(object source, System.Timers.ElapsedEventArgs e)
		{
			// Runs on the upload timer's thread; the transfer result arrives through the
			// ShowTransferSuccess or ShowTransferFailed handlers.
			Status = BackupStatus.Uploading;
			_showFileTransferUtil.UploadShowFile(PartnerAddress, _configuration.WebserverPort, _configuration.Username,
				_configuration.Password, ShowFile, false);
		}

		private void UpdateConnectionState(object sender, AttributeChangedEventArgs<bool> e)
		{
			// While disabled the change is ignored, so clearing ConnectionEstablished during
			// disable does not move the status to Timeout or Connecting.
			if (!Enabled)
				return;
			
			if (ConnectionEstablished)
			{
				_log.InfoFormat("Backup/slave became reachable via ENet ({0}).", PartnerAddress);
				_connectionTimeoutTimer.Stop();
                Status = BackupStatus.Connected;
                // On non-core hardware a master moves straight from Connected to UploadPending;
                // core hardware stays Connected.
                if (IsMaster && !IsCorePlatform)
                {
                    Status = BackupStatus.UploadPending;
                    _uploadRetryCounter = 0;
                    _uploadAttemptTimer.Start();
                }
			}
			else
			{
				_log.InfoFormat("Backup/slave is no longer reachable via ENet ({0}).", PartnerAddress);
				// A slave that loses its master times out and later restores the backup, while a
				// master goes back to waiting for its slave.
				if (!IsMaster)
					Status = BackupStatus.Timeout;
				else
					Status = BackupStatus.Connecting;
			}
		}

		private void DeviceFound(object sender, ENetDeviceEventArgs e)
		{
			// Devices at other addresses are ignored, as is any device once the slave has taken
			// over.
			if (Enabled && Status != BackupStatus.Backup && IsPartner(e.Device))
				SetPartnerGuid(e.Device);
		}

		private void SetPartnerGuid(IManagedENetInterface device)
		{
			var problem = GetProblemWithSlave(device);
			var enet2Device = device as ILiveENet2InterfaceSympholight;

			// A rejected partner puts the status into Error, and ConnectionEstablished is left
			// untouched.
			if (problem != null)
			{
				Status = BackupStatus.Error;
				_businessLog.Error(problem);
				return;
			}

			_partnerGuid = enet2Device.Identifier;
			ConnectionEstablished = true;
			return;
		}

		private string GetProblemWithSlave(IManagedENetInterface device)
		{
			var enet2Device = device as ILiveENet2InterfaceSympholight;
			if (enet2Device == null || enet2Device.Device == null)
				return "Backup unit has no identifiable device configuration";

			var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			IVersionNo localVersion = new VersionNo((byte)currentVersion.Major, (byte)currentVersion.Minor, (ushort)currentVersion.Build);
			var slaveVersion = enet2Device.Device.DeviceConfiguration.GetPropertyValue<VersionNo>(ENet2DeviceConfigurationSympholight.SoftwareVersionProperty);
			var backupEnabled = enet2Device.Device.DeviceConfiguration.GetPropertyValue<bool>(ENet2DeviceConfigurationSympholight.BackupEnabledProperty);
			var slaveIp = enet2Device.Device.DeviceConfiguration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.BackupPartnerAddressProperty);

			if (!backupEnabled) return "Backup unit has backup disabled";
			if (!_enetManager.LocalIPsWithEnet.Contains(slaveIp)) return "Backup unit has a different IP address as preset on this unit";
			if (!localVersion.Equals(slaveVersion)) return "Firmware on backup unit does not match the firmware of this unit";

			return null;
		}

		private void DeviceLost(object sender, ENetDeviceEventArgs e)
		{
			if (Enabled)
			{
				var enet2 = e.Device as ILiveENet2InterfaceSympholight;
				// Only the accepted partner's loss clears the connection; other devices leaving
				// are ignored.
				if (enet2 != null && enet2.Identifier.Equals(_partnerGuid))
				{
					_partnerGuid = Guid.Empty;
					ConnectionEstablished = false;
				}
			}
		}

		private bool IsPartner(IManagedENetInterface x)
		{
			// Null-conditional access makes a missing device, configuration or address count as no
			// match.
			return x?.Device?.IpAddress != null && x.Device.IpAddress.Equals(PartnerAddress);
		}

		private void OnEnabledChanged(object sender, AttributeChangedEventArgs<bool> e)
		{
			if (Enabled)
				Status = BackupStatus.Connecting;
			else
			{
				// This is cleared while Enabled is already false, so UpdateConnectionState returns
				// early before the status becomes Disabled.
				ConnectionEstablished = false;
				Status = BackupStatus.Disabled;
				_uploadAttemptTimer.Stop();
				_connectionTimeoutTimer.Stop();
				_updateTimer.Stop();
				_partnerGuid = Guid.Empty;
			}
		}

		/// <summary>
		/// Returns the first device whose IP equals PartnerAddress, or null if none does.
		/// </summary>
		private IManagedENetInterface GetDevice()
		{
			IManagedENetInterface[] devices = _enetManager.GetDeviceArray();
			IManagedENetInterface device = null;
			foreach (var d in devices)
			{
                if (IsPartner(d))
                {
                    device = d;
                    break;
                }
			}
			return device;
		}
	}
}

/*
 * Discovers and tracks remote ENet devices over every active Ethernet or Wi‑Fi IPv4 address, one
 * discovery port per usable address, and supplies the local node's identity and configuration to
 * those ports. Enable opens the ports and subscribes to address changes, OnNetworkAddressChanged
 * reconciles the open ports with the current addresses, and Disable tears them down. Each port
 * reports Discovered and Lost events, which OnDeviceDiscovered and OnDeviceLost map onto managed
 * interfaces held in _devices, raising DeviceFound and DeviceLost outside the locks. Show load and
 * save events push session keys and show details into every port. _portsLock guards _ports;
 * _devicesLock guards _devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using Autofac;
using Torverex.Base.Net;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.OldRenderEngine.Engine.Core;
using JetBrains.Annotations;
using log4net;
using SympholightCore.Controllers.RemoteControl;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.ShowManagement.Persistence;

namespace SympholightCore.ENet.Management
{
	public class ENetManager : IENetSympholightDataProvider, IENetManager
	{
		private static ILog _log;
		private static ILog _interfaceLog;
		/// <summary>
		/// Guards _devices; FindInterface takes it again from inside OnDeviceDiscovered and
		/// OnDeviceLost, which Monitor's reentrancy allows.
		/// </summary>
		private readonly object _devicesLock = new object();
		/// <summary>
		/// Managed interfaces are added on discovery and never removed here; a lost device leaves
		/// its interface in place with a cleared or reassigned device.
		/// </summary>
		private readonly List<IManagedENetInterface> _devices = new List<IManagedENetInterface>();
		/// <summary>
		/// One entry per enabled local IPv4 address; it is replaced wholesale by
		/// OnNetworkAddressChanged and emptied by Disable.
		/// </summary>
		private readonly List<ENetPortInfo> _ports = new List<ENetPortInfo>();
		private readonly object _portsLock = new object();
		private readonly ISympholightConfigurationInternal _config;
		private readonly SympholightHardwareBase _hardwareBase;
		private readonly DevicesManager _devicesManager;
		private readonly ShowFileManager _showManager;
		private readonly RemoteInstanceManager _remoteInstanceManager;
		private readonly CooperationManager _cooperationManager;
		private readonly EngineCore _engineCore;
		private readonly IControllerTemperatureProvider _calibrationProvider;
		private readonly IInstanceSelectedEventSource _instanceSelectedEventSource;
		private readonly IDateTimeProvider _dateTimeProvider;
		private readonly IPlatformFeatures _platformFeatures;

		private string _localName = string.Empty;
		/// <summary>
		/// Hash of the configured name at the time _localName was last built, used by LocalName to
		/// skip rebuilding the expanded name.
		/// </summary>
		private int _localNameHash;
		private string[] _interfaceFilter;
		/// <summary>
		/// TickCount of the last stale-driven refresh; it starts at 0, so the first count read
		/// after TickCount passes 30000 triggers a refresh.
		/// </summary>
		private int _lastRefreshTick;
		private bool _enabled;
		private int _controllersInShow;
		private int _connectedControllers;
		/// <summary>
		/// Mirrors the addresses of the open ports and is rebuilt together with
		/// _config.EnabledEnetIpAddresses wherever ports are added or removed.
		/// </summary>
		[NotNull] private readonly List<IPAddress> _localIPsWithEnet = new List<IPAddress>();

		public event EventHandler<ENetDeviceEventArgs> DeviceFound;

		public event EventHandler<ENetDeviceEventArgs> DeviceLost;

		internal ENetManager([NotNull] ISympholightConfigurationInternal config, [NotNull] SympholightHardwareBase hardwareBase,
			[NotNull] DevicesManager devicesManager, [NotNull] ShowFileManager showManager,
			[NotNull] RemoteInstanceManager remoteInstanceManager, [NotNull] CooperationManager cooperationManager,
			[NotNull] EngineCore engineCore, [NotNull] IControllerTemperatureProvider calibrationProvider,
			[NotNull] IInstanceSelectedEventSource instanceSelectedEventSource, [NotNull] IDateTimeProvider dateTimeProvider,
			[NotNull] IPlatformFeatures platformFeatures)
		{
			_config = config;
			_hardwareBase = hardwareBase;
			_devicesManager = devicesManager;
			_showManager = showManager;
			_remoteInstanceManager = remoteInstanceManager;
			_cooperationManager = cooperationManager;
			_engineCore = engineCore;
			_calibrationProvider = calibrationProvider;
			_instanceSelectedEventSource = instanceSelectedEventSource;
			_dateTimeProvider = dateTimeProvider;
			_platformFeatures = platformFeatures;
			// LocalName repeats this defaulting, so a name cleared later is restored on the next
			// read.
			if (_config.Name == null) _config.Name = Environment.MachineName;
			// Stored one below the real hash so the first LocalName read always sees a mismatch
			// and builds _localName; with a hash of 500, 499 is stored and the first read
			// rebuilds.
			_localNameHash = _config.Name.GetHashCode() - 1;
			// ShowLoaded refreshes the session keys and show details on all ports, while ShowSaved
			// updates only the save id and timestamp.
			_showManager.ShowLoaded += OnShowLoaded;
			_showManager.ShowSaved += OnShowSaved;
			_devicesManager.InterfacesChanged += OnInterfacesChanged;
			_devicesManager.IsMutedChanged += OnIsMutedChanged;
		}

		public string[] InterfaceFilter
		{
			get { return _interfaceFilter; }
			// A new filter is applied at once through the same reconcile path as an address
			// change, so newly filtered addresses lose their ports and addresses no longer
			// filtered gain one.
			set
			{
				_interfaceFilter = value;
				if (_enabled)
					OnNetworkAddressChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sums the per-port counters under the ports lock, so the total covers a consistent set of
		/// ports.
		/// </summary>
		public int LateDatagrams
		{
			get
			{
				int num = 0;
				lock (_portsLock)
				{
					foreach (ENetPortInfo enetPortInfo in _ports) num += enetPortInfo.Port.LateDatagrams;
				}

				return num;
			}
		}
        [NotNull]
        public List<IPAddress> LocalIPsWithEnet {
            get { return _localIPsWithEnet; }
        }

		public bool IsMuted { get; private set; }

        #region Log

        [NotNull]
		private static ILog Log => _log ?? (_log = LogManager.GetLogger(nameof(ENetManager), nameof(ENetManager)));

		[NotNull]
		private static ILog InterfaceLog => _interfaceLog ?? (_interfaceLog = LogManager.GetLogger(nameof(ENetManager) + nameof(InterfaceLog),
			nameof(ENetManager)));

		#endregion Log

		#region IENetSympholightDataProvider

		bool IENetSympholightDataProvider.AutomaticNodeReplacementMode
		{
			get { return _config.IsAutomaticNodeReplacementEnabled; }
			set { _config.IsAutomaticNodeReplacementEnabled = value; }
		}

		ISympholightConfigurationInternal IENetSympholightDataProvider.Configuration => _config;

		IPlatformFeatures IENetSympholightDataProvider.PlatformFeatures => _platformFeatures;

		IDateTimeProvider IENetSympholightDataProvider.DateTimeProvider => _dateTimeProvider;

		[NotNull]
		string IENetSympholightDataProvider.LocalName
		{
			get
			{
				// Reading the local name may write the machine name back into the configuration
				// when it has been cleared.
				if (_config.Name == null) _config.Name = Environment.MachineName;

				// The expanded name is cached and rebuilt only when the raw name's hash changes,
				// which avoids repeating both Replace calls on every read.
				int hashCode = _config.Name.GetHashCode();
				if (hashCode != _localNameHash)
				{
					_localName = _config.Name.Replace(DeviceNameConstants.UserNameVariable, Environment.UserName)
						.Replace(DeviceNameConstants.MachineNameVariable, Environment.MachineName);
					_localNameHash = hashCode;
				}

				return _localName;
			}
		}

		SympholightHardwareBase IENetSympholightDataProvider.HardwareBase => _hardwareBase;

		long IENetSympholightDataProvider.EngineStartTime => _engineCore.StartTime;

		long IENetSympholightDataProvider.EnginePosition => _engineCore.Position;

		/// <summary>
		/// Derived as one million divided by the engine's update interval; an interval of 20000
		/// yields 50 and 40000 yields 25.
		/// </summary>
		byte IENetSympholightDataProvider.EngineFps => (byte) (1000000L / _engineCore.UpdateInterval);

		ushort IENetSympholightDataProvider.MasterClockDistance
		{
			get { return _cooperationManager.MasterClockDistance; }
			set { _cooperationManager.MasterClockDistance = value; }
		}

		#endregion IENetSympholightDataProvider

		#region Event

		private void OnInterfacesChanged(Object sender, ListChangedEventArgs<IManagedDevice> args)
		{
			RefreshControllerCounts();
		}

		private void OnIsMutedChanged(object sender, bool isMuted)
		{
			IsMuted = isMuted;
			RefreshControllerCounts();
		}

		private void RefreshControllerCountsIfStale(long lastRefreshTick)
		{
			// Refreshes only when more than 30000 ticks have passed since the given tick, so the
			// count getters cost one comparison on most reads.
			if (Environment.TickCount - 30000 > lastRefreshTick)
			{
				RefreshControllerCounts();
				// Only this path moves the tick forward; event-driven refreshes from interface or
				// mute changes leave it unchanged.
				_lastRefreshTick = Environment.TickCount;
			}
		}

		private void RefreshControllerCounts()
		{
			// Counts interfaces that have a SystemDevice as in the show, and among those, counts
			// as connected only ones whose LiveDevice is an ENet interface reporting IsConnected;
			// a live device of any other kind is not counted as connected.
			IManagedInterface[] interfaces = _devicesManager.GetInterfaces();
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < interfaces.Length; i++)
			{
                IManagedDevice managedDevice = interfaces[i];
				if (managedDevice.SystemDevice != null)
				{
					num++;

					if (managedDevice.LiveDevice != null)
					{
						var managedENetInterface = managedDevice.LiveDevice as IManagedENetInterface;
						if (managedENetInterface != null && managedENetInterface.IsConnected) num2++;
					}
				}
			}

			ControllersInShow = num;
			ConnectedControllers = num2;
		}

		private bool IsFiltered(IPAddress ipAddress)
		{
			// Compares the address's dotted string form exactly against the filter entries; a null
			// filter excludes nothing.
			return _interfaceFilter != null && _interfaceFilter.Contains(ipAddress.ToString());
		}

		#endregion Event

		public void Enable()
		{
			// Repeated calls are ignored until Disable resets the flag, so ports are never opened
			// twice.
			if (_enabled) return;

			var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces().ToList();
            foreach (NetworkInterface networkInterface in networkInterfaces)
			{
				// Only Ethernet and Wi‑Fi adapters that are up take part; loopback, tunnels and
				// down adapters are skipped.
				if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
				    networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211) continue;
				if (networkInterface.OperationalStatus != OperationalStatus.Up) continue;

				var ipv4Info = ENetPort.GetIPv4Info(networkInterface);
				IList<Tuple<IPAddress, IPAddress>> info = new List<Tuple<IPAddress, IPAddress>>();
				var physicalAddress = networkInterface.GetPhysicalAddress();
				foreach (var item in ipv4Info)
				{
                    if (!IsFiltered(item.Item1))
						info.Add(item);
				}

				// Holds the network addresses (address AND mask) already claimed by one address in
				// a shared subnet, so that exactly one address per shared subnet keeps the
				// lowestIpInSubnet flag.
				List<long> list = new List<long>();
				foreach (Tuple<IPAddress, IPAddress> tuple in info)
				{
					bool flag = true;
					foreach (Tuple<IPAddress, IPAddress> tuple2 in info)
					{
						// Tuple equality is structural, so this skips the entry itself; the subnet
						// test needs an equal mask as well as a matching network.
						if (!tuple.Equals(tuple2) && Equals(tuple.Item2, tuple2.Item2) &&
						    ENetPort.SubnetEquals(tuple.Item1, tuple2.Item1, tuple.Item2))
						{
							long num = tuple.Item1.Address & tuple.Item2.Address;
							if (list.Contains(num))
							{
								flag = false;
								break;
							}

							list.Add(num);
							break;
						}
					}

					// A port that fails to open returns false, and its address is then left out of
					// both enabled-address lists.
					if (ENetDiscoveryEnable("Interface " + networkInterface.Name + " " + networkInterface.Description + " ",
						physicalAddress, tuple.Item1, tuple.Item2, flag))
					{
                        LocalIPsWithEnet.Add(tuple.Item1);
                        _config.EnabledEnetIpAddresses.Add(tuple.Item1.ToString());
					}
				}
			}
			
			// Subscribed only after the initial ports exist, so a change event cannot reconcile
			// against a half-built list.
			ExtendedNetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
			_enabled = true;
		}

		public void Disable()
		{
			if (!_enabled) return;

			// Unsubscribing first keeps a concurrent address change from reopening ports while
			// they are being torn down.
			ExtendedNetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
			List<ENetPortInfo> enetPortRecords;
			lock (_portsLock)
			{
				// The list is copied and cleared under the lock, but ports are stopped outside it
				// so that slow Stop or Disable calls do not block readers of _ports.
				enetPortRecords = new List<ENetPortInfo>(_ports);
				_ports.Clear();
			}

			foreach (ENetPortInfo enetPortInfo in enetPortRecords)
			{
				enetPortInfo.Stop();
				enetPortInfo.Port.Disable();
			}

            LocalIPsWithEnet.Clear();
		    _config.EnabledEnetIpAddresses.Clear();
			_enabled = false;
		}

		public uint GetLocalPerformanceIndex()
		{
			return _platformFeatures.GetPerformanceIndex();
		}

		public IManagedENetInterface[] GetDeviceArray()
		{
			lock (_devicesLock)
			{
				// Returns a copy, so callers can iterate it while discovery adds interfaces.
				return _devices.ToArray();
			}
		}

        [NotNull]
		internal LocalDeviceConfigurationSympholight GetLocalDeviceConfiguration()
		{
			IENetSympholightDataProvider dataProvider = this;
			var propertyDescriptor = new StringPropertyDescriptor("name", PropertyAccess.ReadWrite, true,
				"ENet.NodeName", string.Empty, 64);
			// Missing platform settings fall back to a default settings object, so the port fields
			// below never read from null.
			var settings = dataProvider.PlatformFeatures.NetworkPort1Settings ?? new NetworkPortSettings();
			var settings2 = dataProvider.PlatformFeatures.NetworkPort2Settings ?? new NetworkPortSettings();
			var valueTuple = _calibrationProvider.GetTemperatureRange(dataProvider.HardwareBase, TemperatureSensorLocation.Primary);
			var valueTuple2 = _calibrationProvider.GetTemperatureRange(dataProvider.HardwareBase, TemperatureSensorLocation.Secondary);
			// Temperature limits are scaled to milli-degrees to match the Milli prefix; a range of
			// 85.5 becomes 85500, and an absent range gives 0 for both limits.
			var minTemp = new ENetTemperature
			{
				MinValue = (valueTuple != null) ? (int) (valueTuple.Item1 * 1000.0) : 0,
				MaxValue = (valueTuple != null) ? (int) (valueTuple.Item2 * 1000.0) : 0,
				Prefix = ENetPrefix.Milli,
				Unit = ENetUnit.Degree
			};
			var minIsr = new ENetTemperature
			{
				MinValue = (valueTuple2 != null) ? (int) (valueTuple2.Item1 * 1000.0) : 0,
				MaxValue = (valueTuple2 != null) ? (int) (valueTuple2.Item2 * 1000.0) : 0,
				Prefix = ENetPrefix.Milli,
				Unit = ENetUnit.Degree
			};
			PhysicalAddress physicalAddress = null;
			ENetPortInfo enetPortInfo;
			lock (_portsLock)
			{
                // The first open port supplies the MAC, IP, mask and versions; with no ports open,
                // those fields stay null or default.
                enetPortInfo = _ports.FirstOrDefault();
			}

			if (enetPortInfo != null) physicalAddress = enetPortInfo.Port.PhysicalAddress;
			var configuration = new LocalDeviceConfiguration
			{
				NodeName = dataProvider.LocalName,
				NodeMinTemp = minTemp,
				NodeMinISR = minIsr,
				NodeSystemStatus = ENetSympholightSystemStatus.Default,
				NodeSystemTime = _dateTimeProvider.Now,
				NodeMacAddress = physicalAddress,
				InstanceId = dataProvider.Configuration.InstanceId,
				SystemTimeZone = _dateTimeProvider.GetTimeZoneInfo(_config.TimezoneIndex)
			};
			configuration.SubnetMask = enetPortInfo?.Port.SubnetMask;
			configuration.IpAddress = enetPortInfo?.Port.IpAddress;
			configuration.AutoRestore = _config.IsAutoRestoreProjectEnabled;
			configuration.AutoReplace = dataProvider.AutomaticNodeReplacementMode;
			configuration.EngineFps = dataProvider.EngineFps;
			configuration.HardwareBase = dataProvider.HardwareBase;
			configuration.MaxLogFileAge = (short) _config.MaximumLogFileAge;
			configuration.ShowName = _showManager.ShowName;
			configuration.ShowTimestamp = _showManager.ShowSaveTimestamp;
			configuration.WebserverPort = (ushort) _config.WebserverPort;
			configuration.SoftwareVersion = (enetPortInfo != null)
				? enetPortInfo.SoftwareVersion
				: default(VersionNo);
			configuration.HardwareVersion = (enetPortInfo != null)
				? enetPortInfo.HardwareVersion
				: default(VersionNo);
			configuration.PerformanceIndex = GetLocalPerformanceIndex();
			configuration.NetworkPort1Configuration = settings.Configuration;
			configuration.NetworkPort1Gateway = settings.Gateway.ManagedAddress;
			configuration.NetworkPort1IP = settings.IpAddress.ManagedAddress;
			configuration.NetworkPort1Mask = settings.SubnetMask.ManagedAddress;
			configuration.NetworkPort2Configuration = settings2.Configuration;
			configuration.NetworkPort2Gateway = settings2.Gateway.ManagedAddress;
			configuration.NetworkPort2IP = settings2.IpAddress.ManagedAddress;
			configuration.NetworkPort2Mask = settings2.SubnetMask.ManagedAddress;
			return new LocalDeviceConfigurationSympholight(configuration, propertyDescriptor);
		}

		internal void SendMessage([NotNull] IENet2Message message)
		{
			// The broadcast goes out on every open port while the lock is held, so the port list
			// cannot change mid-send.
			lock (_portsLock)
			{
				for (int i = 0; i < _ports.Count; i++)
				{
					ENetPortInfo enetPortInfo = _ports[i];
					enetPortInfo.Port.SendMessage(message, enetPortInfo.Port.DeviceBroadcast, 0U, 0, 1);
				}
			}
		}

		public int ControllersInShow
		{
			get
			{
				// Both count getters refresh lazily, so a value may lag an unrecorded change by up
				// to the 30000-tick window.
				RefreshControllerCountsIfStale(_lastRefreshTick);
				return _controllersInShow;
			}
			private set { _controllersInShow = value; }
		}

		public int ConnectedControllers
		{
			get
			{
                RefreshControllerCountsIfStale(_lastRefreshTick);
				return _connectedControllers;
			}
			private set { _connectedControllers = value; }
		}

		private static string FormatLogMessage(IManagedENetInterface managedInterface, string message)
		{
			return ENetDeviceNames.GetDeviceTypeName(managedInterface) + " " + managedInterface.Name + DeviceNameConstants.Delimiter +
			       managedInterface.GetIdentifierString() + " " + DeviceNameConstants.Delimiter + " " + message;
		}

		private static void LogDeviceFound(IManagedENetInterface managedInterface, RemoteENetDevice device)
		{
			// CanUseIp decides the log level: a device found without a usable IP connection is
			// logged as an error, not as found.
			if (device.CanUseIp)
				Log.Info(FormatLogMessage(managedInterface, $"{device.IpAddress} found."));
			else
				Log.Error(FormatLogMessage(managedInterface, $"{device.IpAddress} connection could not be established."));
		}

		private IManagedENetInterface FindInterface(RemoteENetDevice device)
		{
			lock (_devicesLock)
			{
				// Returns the first interface that claims the device, so the order in _devices
				// decides between overlapping matches.
				foreach (IManagedENetInterface managedENetInterface in _devices)
					if (managedENetInterface.Represents(device))
						return managedENetInterface;
			}

			return null;
		}

		/// <summary>
		/// Reconciles open ports with current adapter addresses: a port is kept only if an up
		/// adapter still has the same MAC, IP and mask; unmatched ports are stopped, and unmatched
		/// addresses get new ports. InterfaceFilter also calls this, passing this manager as the
		/// sender.
		/// </summary>
		private void OnNetworkAddressChanged(object sender, EventArgs args)
		{
			var list = new List<NetworkInterface>();
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
				    networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211) continue;
				if (networkInterface.OperationalStatus != OperationalStatus.Up) continue;

				list.Add(networkInterface);
			}

			List<ENetPortInfo> list2;
			// Matching runs against a snapshot so adapter queries happen outside the lock.
			lock (_portsLock)
			{
				list2 = new List<ENetPortInfo>(_ports);
			}

			// list3 holds ports kept as they are, list4 starts with all ports and is whittled down
			// to those to stop, and list5 holds new addresses that need ports.
			List<ENetPortInfo> list3 = new List<ENetPortInfo>();
			List<ENetPortInfo> list4 = new List<ENetPortInfo>(_ports);
			List<Tuple<string, PhysicalAddress, IPAddress, IPAddress>> list5 = new List<Tuple<string, PhysicalAddress, IPAddress, IPAddress>>();
			foreach (NetworkInterface networkInterface2 in list)
			{
				IList<Tuple<IPAddress, IPAddress>> ipv4Info = ENetPort.GetIPv4Info(networkInterface2);
				PhysicalAddress physicalAddress = networkInterface2.GetPhysicalAddress();
				foreach (Tuple<IPAddress, IPAddress> tuple in ipv4Info)
				{
                    // A filtered address never matches, so any port it still has stays in list4
                    // and is stopped.
                    if (IsFiltered(tuple.Item1))
						continue;

					ENetPortInfo enetPortInfo = null;
					foreach (ENetPortInfo enetPortRecord in list2)
					{
						if (enetPortRecord.Port.PhysicalAddress.Equals(physicalAddress))
						{
							if (tuple.Item1.Equals(enetPortRecord.Port.IpAddress) && tuple.Item2.Equals(enetPortRecord.Port.SubnetMask))
							{
								enetPortInfo = enetPortRecord;
								list4.Remove(enetPortRecord);
								break;
							}
						}
					}

					if (enetPortInfo != null)
					{
						list3.Add(enetPortInfo);
						continue;
					}

					list5.Add(new Tuple<string, PhysicalAddress, IPAddress, IPAddress>("Interface " + networkInterface2.Name + " " +
					                                                                   networkInterface2.Description + " ", physicalAddress,
						tuple.Item1, tuple.Item2));
				}
			}

			// The kept ports and both enabled-address lists are replaced together under the lock,
			// so readers never see the lists out of step with _ports.
			lock (_portsLock)
			{
				_ports.Clear();
                LocalIPsWithEnet.Clear();
			    _config.EnabledEnetIpAddresses.Clear();
                _ports.AddRange(list3);
                LocalIPsWithEnet.AddRange(_ports.Select(portInfo => portInfo.Port.IpAddress));
				_config.EnabledEnetIpAddresses.AddRange(_ports.Select(portInfo => portInfo.Port.IpAddress.ToString()));
			}

			foreach (ENetPortInfo enetPortInfo2 in list4)
			{
				enetPortInfo2.Stop();
				enetPortInfo2.Port.Disable();
				// The log wording depends only on whether the call came from this manager itself.
				if (sender != this)
					Log.InfoFormat("IP Address {0} disabled. (Udp Port {1})", enetPortInfo2.Port.IpAddress, 31772);
				else
					Log.InfoFormat("IP Address {0} enabled. (Udp Port {1})", enetPortInfo2.Port.IpAddress, 31772);
			}

			foreach (Tuple<string, PhysicalAddress, IPAddress, IPAddress> tuple2 in list5)
			{
				// A new address gets the lowestIpInSubnet flag only if no already enabled address
				// lies in its subnet. LocalIPsWithEnet grows as each new port opens, so a second
				// new address in the same subnet gets false.
				bool flag = true;
				foreach (IPAddress ipaddress in LocalIPsWithEnet)
				{
					if (ENetPort.SubnetEquals(ipaddress, tuple2.Item3, tuple2.Item4))
					{
						flag = false;
						break;
					}
				}

				if (ENetDiscoveryEnable(tuple2.Item1, tuple2.Item2, tuple2.Item3, tuple2.Item4, flag))
				{
                    LocalIPsWithEnet.Add(tuple2.Item3);
				    _config.EnabledEnetIpAddresses.Add(tuple2.Item3.ToString());
				}
			}
		}

		private bool ENetDiscoveryEnable(string name, PhysicalAddress hardwareAddress, IPAddress ipAddress, IPAddress subnetMask,
			bool lowestIpInSubnet)
		{
			// Opens the UDP discovery socket for one local address; on failure nothing is
			// registered and the caller skips recording the address.
			ENetPort enetPort = new ENetPort(name, hardwareAddress, ipAddress, subnetMask);
			enetPort.Enable();
			if (enetPort.Enabled)
				Log.InfoFormat("ENet Discovery for IP Address {0} enabled. (Udp Port {1}, {2})", enetPort.IpAddress, 31772, name);
			else
			{
				InterfaceLog.ErrorFormat("ENet Discovery for IP Address {0} could not be enabled (Udp Port {1}, {2})",
					enetPort.IpAddress, 31772, name);
				return false;
			}

			// The software version reported to peers comes from this assembly's version, narrowed
			// to byte major, byte minor and ushort build; the hardware version is fixed at 1.0.0.
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			ENetPortInfo enetPortInfo = new ENetPortInfo(enetPort, lowestIpInSubnet,
				new VersionNo((byte) version.Major, (byte) version.Minor, (ushort) version.Build),
				new VersionNo(1, 0, 0), this, _calibrationProvider, _instanceSelectedEventSource, ENetDeviceType.Sympholight384);
			// The event handler is attached and the session info set before Start, so no discovery
			// event is missed and peers never see the port without session keys.
			enetPortInfo.OnEvent += OnPortDiscoveryEvent;
			UpdateSessionInfo(new[] {enetPortInfo});
			lock (_portsLock)
			{
				_ports.Add(enetPortInfo);
				enetPortInfo.Start();
			}

			// Devices the port already holds after starting are reported through the same path as
			// later discoveries.
			foreach (RemoteENetDevice enetDevice in enetPortInfo.Devices) OnDeviceDiscovered(enetDevice);
			return true;
		}

		private void OnPortDiscoveryEvent(object sender, ENetPortDiscoveryEventArgs args)
		{
			switch (args.Event)
			{
				case ENetDiscoveryEvent.Discovered:
					OnDeviceDiscovered(args.Device);
					return;
				case ENetDiscoveryEvent.Lost:
					OnDeviceLost(args.Device);
					return;

				default:
					return;
			}
		}

		/// <summary>
		/// Returns true for any of the four handled interface kinds, even when the new device is
		/// null or of another kind; in that case the interface's device is cleared. Any other
		/// interface kind is left untouched and false is returned. The replaced device's discovery
		/// entry is force-disposed in every handled case.
		/// </summary>
		private static bool TryAssignDevice(IManagedENetInterface managedInterface, RemoteENetDevice newDevice)
		{
			RemoteENetDevice device = managedInterface.Device;
			var liveENet1Interface = managedInterface as LiveENet1Interface;
			var liveENet2InterfaceLegacy = managedInterface as LiveENet2InterfaceLegacy;
			var liveENet2InterfaceSympl = managedInterface as LiveENet2InterfaceSympl;
			var liveENet2InterfaceSympholight = managedInterface as LiveENet2InterfaceSympholight;
			if (liveENet1Interface != null)
			{
				var remoteENet1Device = newDevice as RemoteENet1Device;
				if (remoteENet1Device != null)
				{
					device?.DiscoveryDevice.ForceDispose(device);
					liveENet1Interface.SetDevice(remoteENet1Device);
					return true;
				}

				// A null or mismatched device clears the interface before the old device is
				// disposed.
				liveENet1Interface.SetDevice((RemoteENet1Device)null);
				device?.DiscoveryDevice.ForceDispose(device);
				return true;
			}

			if (liveENet2InterfaceLegacy != null)
			{
				var remoteENet2DeviceLegacy = newDevice as RemoteENet2DeviceLegacy;
				if (remoteENet2DeviceLegacy != null)
				{
					device?.DiscoveryDevice.ForceDispose(device);
					liveENet2InterfaceLegacy.SetDevice(remoteENet2DeviceLegacy);
					return true;
				}

				liveENet2InterfaceLegacy.SetDevice((RemoteENet2DeviceLegacy)null);
				device?.DiscoveryDevice.ForceDispose(device);
				return true;
			}

			if (liveENet2InterfaceSympl != null)
			{
				var remoteENet2DeviceSympl = newDevice as RemoteENet2DeviceSympl;
				if (remoteENet2DeviceSympl != null)
				{
					device?.DiscoveryDevice.ForceDispose(device);
					liveENet2InterfaceSympl.SetDevice(remoteENet2DeviceSympl);
					return true;
				}

				liveENet2InterfaceSympl.SetDevice((RemoteENet2DeviceSympl)null);
				device?.DiscoveryDevice.ForceDispose(device);
				return true;
			}

			if (liveENet2InterfaceSympholight != null)
			{
				var remoteSympholightDevice = newDevice as A.SympholightRemoteENet2Device;
				if (remoteSympholightDevice != null)
				{
					device?.DiscoveryDevice.ForceDispose(device);
					liveENet2InterfaceSympholight.UpdateDevice((RemoteENet2Device)remoteSympholightDevice);
					return true;
				}

				liveENet2InterfaceSympholight.UpdateDevice((RemoteENet2Device)null);
				device?.DiscoveryDevice.ForceDispose(device);
				return true;
			}
			return false;
		}

		/// <summary>
		/// When an interface already holds a device, the new one is handled in this order:
		/// discarded if it lacks a usable IP while the current one has one; swapped in without a
		/// DeviceFound event if it is an A.SympholightRemoteENet2Device; reassigned if the current
		/// connection is unreliable; otherwise discarded. When the interface has no device, the new
		/// one is assigned. When no interface matches, one is created according to the device's
		/// type.
		/// </summary>
		private void OnDeviceDiscovered(RemoteENetDevice newDevice)
		{
			IManagedENetInterface managedENetInterface;
			lock (_devicesLock)
			{
                managedENetInterface = FindInterface(newDevice);
				if (managedENetInterface != null)
				{
					RemoteENetDevice device = managedENetInterface.Device;
					if (device != null)
					{
						if (device.CanUseIp && !newDevice.CanUseIp)
						{
							newDevice.DiscoveryDevice.ForceDispose(newDevice);
							// Clearing the local suppresses DeviceFound below, since the interface
							// is not new to subscribers.
							managedENetInterface = null;
						}
						else
						{
							var remoteSympholightDevice = newDevice as A.SympholightRemoteENet2Device;
							if (remoteSympholightDevice != null)
							{
								Log.InfoFormat("{0} replacing remote device at: {1}. New device at {2} taking over.", device.Name,
									newDevice.DiscoveryDevice.Port.NetworkDescription, newDevice.IpAddress);
								var liveENet2InterfaceSympholight = managedENetInterface as LiveENet2InterfaceSympholight;
								if (liveENet2InterfaceSympholight != null)
									liveENet2InterfaceSympholight.UpdateDevice(remoteSympholightDevice);
								managedENetInterface = null;
							}
							else if (device.ConnectionUnreliable)
							{
								// Reassignment raises DeviceFound only if TryAssignDevice accepted
								// the interface kind.
								if (TryAssignDevice(managedENetInterface, newDevice))
									Log.InfoFormat(
										"{0} changing primary device at: {1}. Connection established reliability with new device at {2}; please choose your device reliably.",
										device.Name, device.DiscoveryDevice.Port.NetworkDescription, newDevice.DiscoveryDevice.Port.NetworkDescription);
								else
									managedENetInterface = null;
							}
							else
							{
								newDevice.DiscoveryDevice.ForceDispose(newDevice);
								managedENetInterface = null;
							}
						}
					}
					else
					{
						TryAssignDevice(managedENetInterface, newDevice);
						LogDeviceFound(managedENetInterface, newDevice);
					}
				}
				else
				{
					var remoteENet1Device = newDevice as RemoteENet1Device;
					var remoteENet2DeviceLegacy = newDevice as RemoteENet2DeviceLegacy;
					var remoteENet2DeviceSympl = newDevice as RemoteENet2DeviceSympl;
					var remoteSympholightDevice2 = newDevice as A.SympholightRemoteENet2Device;
					var remoteENet2DeviceRenderEngine = newDevice as RemoteENet2DeviceRenderEngine;
					// A device of any kind not listed here gets no interface and raises no event.
					if (remoteENet1Device != null)
						managedENetInterface = new LiveENet1Interface(_devicesManager, remoteENet1Device);
					else if (remoteENet2DeviceLegacy != null)
						managedENetInterface = new LiveENet2InterfaceLegacy(_devicesManager, remoteENet2DeviceLegacy);
					else if (remoteENet2DeviceSympl != null)
						managedENetInterface = new LiveENet2InterfaceSympl(_devicesManager, remoteENet2DeviceSympl);
					else if (remoteSympholightDevice2 != null)
						managedENetInterface = new LiveENet2InterfaceSympholight(_devicesManager, _remoteInstanceManager, _cooperationManager, remoteSympholightDevice2);
					else if (remoteENet2DeviceRenderEngine != null)
						managedENetInterface = new LiveENet2InterfaceRenderEngine(_devicesManager, remoteENet2DeviceRenderEngine);
					if (managedENetInterface != null)
					{
						_devices.Add(managedENetInterface);
						LogDeviceFound(managedENetInterface, newDevice);
					}
				}
			}

			// The event is raised outside _devicesLock, so handlers may call back into this
			// manager without deadlock.
			if (managedENetInterface != null)
				DeviceFound?.Invoke(this, new ENetDeviceEventArgs(managedENetInterface));
		}

		private void OnDeviceLost(RemoteENetDevice lostDevice)
		{
			ENetDeviceEventArgs enetDeviceEventArgs = null;
			lock (_devicesLock)
			{
				IManagedENetInterface managedENetInterface = FindInterface(lostDevice);
				if (managedENetInterface != null)
				{
					RemoteENetDevice remoteENetDevice = null;
					// Looks across all ports for a replacement of the same device type with a
					// usable IP that the interface still represents; within one port the last
					// match wins, and the search ends after the first port that yields a match.
					lock (_portsLock)
					{
                        foreach (ENetPortInfo enetPortInfo in _ports)
						{
							if (remoteENetDevice != null) break;

							foreach (RemoteENetDevice remoteENetDevice2 in enetPortInfo.Devices)
							{
								if (remoteENetDevice2.DeviceType == managedENetInterface.ENetDeviceType &&
								    remoteENetDevice2.CanUseIp && managedENetInterface.Represents(remoteENetDevice2))
									remoteENetDevice = remoteENetDevice2;
							}
						}
					}

					// Nothing happens if the interface already holds the found device, for example
					// when the lost copy was not the one in use.
					if (!ReferenceEquals(managedENetInterface.Device, remoteENetDevice))
					{
						// A null replacement makes TryAssignDevice clear the device and return
						// true for the handled kinds, so the null test is what turns that case
						// into Lost all contact.
						if (!TryAssignDevice(managedENetInterface, remoteENetDevice) || remoteENetDevice == null)
						{
							Log.Warn(FormatLogMessage(managedENetInterface, "Lost all contact."));
							enetDeviceEventArgs = new ENetDeviceEventArgs(managedENetInterface);
						}
						else
							Log.Info(FormatLogMessage(managedENetInterface, "Device tracking changed to new network port."));
					}
				}
			}

			if (enetDeviceEventArgs != null) DeviceLost?.Invoke(this, enetDeviceEventArgs);
		}

		private void UpdateSessionInfo(params ENetPortInfo[] portInfos)
		{
            byte[] byteArray = _showManager.ShowId.ToByteArray();
			// Packs four bytes of the show id into each 32-bit key, with the first byte listed
			// becoming the most significant; the same show id always yields the same keys.
			uint sessionPublicKey = (uint)byteArray[13] << 24 | (uint)byteArray[1] << 16 | (uint)byteArray[9] << 8 | byteArray[6];
			uint sessionPrivateKey = (uint)byteArray[15] << 24 | (uint)byteArray[4] << 16 | (uint)byteArray[12] << 8 |
			                         byteArray[7];
			for (int i = 0; i < portInfos.Length; i++)
			{
				ENetPortInfo enetPortInfo = portInfos[i];
				enetPortInfo.SessionPublicKey = sessionPublicKey;
				enetPortInfo.SessionPrivateKey = sessionPrivateKey;
				enetPortInfo.ShowSaveId = _showManager.ShowSavedId;
				enetPortInfo.ShowTimestamp = _showManager.ShowSaveTimestamp;
				enetPortInfo.ShowName = _showManager.ShowName;
			}
		}

		private void OnShowLoaded(object sender, EventArgs args)
		{
			ENetPortInfo[] array;
			lock (_portsLock)
			{
				// Copied under the lock, then updated outside it, so the show manager's properties
				// are read without holding _portsLock.
				array = _ports.ToArray();
			}

			UpdateSessionInfo(array);
		}

		private void OnShowSaved(object sender, EventArgs args)
		{
			// A save leaves the session keys and show name on the ports unchanged and refreshes
			// only the save id and timestamp.
			lock (_portsLock)
			{
				for (int i = 0; i < _ports.Count; i++)
				{
					ENetPortInfo enetPortInfo = _ports[i];
					enetPortInfo.ShowSaveId = _showManager.ShowSavedId;
					enetPortInfo.ShowTimestamp = _showManager.ShowSaveTimestamp;
				}
			}
		}
	}
}

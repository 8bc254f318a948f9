/*
 * Discovers remote devices on every local IPv4 address of Ethernet and Wi-Fi interfaces that are
 * up, and keeps one ENetManagerPort per address that could be opened. Enable does the first scan.
 * Address-change events and the InterfaceFilter setter re-run the scan, keeping matching ports and
 * replacing the rest. Ports report discovered or excommunicated remote devices through OnEvent,
 * and the manager maps each one onto a managed device interface and raises DeviceFound or
 * DeviceLost. The manager also serves as the data provider for its own ports. Shared state is
 * guarded by deviceSync and portSync; when both are held, deviceSync is taken first.
 */
namespace SympholightCore.Interfaces.Protocols.ENet.Management
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Net.NetworkInformation;
  using System.Reflection;
  using System.Threading;
  using log4net;

  using AppConfiguration;
  using Torverex.Base.Devices;
  using Torverex.Base.Net;
  using Torverex.Base.Utils;
  using Torverex.Devices.Configuration;
  using Torverex.Devices.DeviceManagement;
  using Torverex.Devices.ENet.Management;
  using Torverex.Devices.ENet.Protocol;
  using Torverex.Devices.Interfaces.Protocols.ENet.Management;
  using Torverex.OldRenderEngine.Engine.Core;
  using Cooperation.Management;
  using Controllers.Platform;
  using Controllers.RemoteControl;
  using SympholightCore.ENet.Management;
  using ShowManagement.Persistence;

  /// <summary>
  /// Represents the Sympholight manager object.
  /// </summary>
  public class ENetManager : IENetSympholightDataProvider
  {
    /// <summary>
    /// Gets the logger.
    /// </summary>
    private static ILog Logger => SympholightManagementLogging.ManagerLogger;

    /// <summary>
    /// Gets the detailed logger.
    /// </summary>
    private static ILog LoggerDetailed => SympholightManagementLogging.ManagerLoggerDetailed;

    /// <summary>
    /// Holds LocalName, instance id, timezone index and the other settings copied into the local
    /// device configuration; the LocalName getter may write a default back into it.
    /// </summary>
    private readonly SympholightConfiguration config;

    private readonly ENetSympholightHardwareBase hardware;

    private readonly DevicesManager devices;

    /// <summary>
    /// Supplies the show id used for session keys and the show name, save id and timestamp pushed
    /// to every port; its ShowLoaded and ShowSaved events are subscribed in the constructor.
    /// </summary>
    private readonly ShowFileManager show;

    private readonly RemoteInstanceManager remoteInst;

    /// <summary>
    /// Backs MasterClockDistance and is handed to every newly created
    /// LiveENet2InterfaceSympholight.
    /// </summary>
    private readonly CooperationManager cooperation;

    private readonly IEngineFramePositionProvider engineFramePositionProvider;

    private readonly EngineCore engine;

    private readonly Torverex.Devices.ENet.Management.IInstanceSelectedEventSource instanceSelectedSource;

    private readonly IDateTimeProvider dateTimeProvider;

    private readonly IPlatformFeatures platformFeatures;

    /// <summary>
    /// Managed device interfaces created so far; guarded by deviceSync. Entries are only added
    /// here, and a lost device stays in the list so a later discovery can reconnect it.
    /// </summary>
    private readonly List<IManagedENetInterface> deviceList = new List<IManagedENetInterface>();

    /// <summary>
    /// Guards deviceList; when both locks are needed it is taken before portSync, as
    /// DeviceManager_DeviceExcommunicated does.
    /// </summary>
    private readonly object deviceSync = new object();

    /// <summary>
    /// Active ports, one per local IPv4 address that could be opened; guarded by portSync and
    /// replaced as a whole during network reconciliation.
    /// </summary>
    private readonly List<ENetManagerPort> ports = new List<ENetManagerPort>();

    private readonly object portSync = new object();

    /// <summary>
    /// Hash of the LocalName template last expanded into cachedLocalName; a mismatch forces the
    /// expansion to run again.
    /// </summary>
    private int cachedLocalNameHashCode;

    /// <summary>
    /// Set by Enable and cleared by Disable; the InterfaceFilter setter only rescans while it is
    /// true.
    /// </summary>
    private bool enabled;

    /// <summary>
    /// IPv4 address strings to exclude; an address whose ToString() appears here gets no port. Null
    /// excludes nothing.
    /// </summary>
    private string[] interfaceFilter;

    private string cachedLocalName = string.Empty;

    /// <summary>
    /// Addresses of the current ports; rebuilt together with the port list and extended each time
    /// AddNetworkInterface succeeds.
    /// </summary>
    private readonly List<IPAddress> localIPsWithEnet = new List<IPAddress>();

    /// <summary>
    /// Backing delegate for DeviceFound, updated lock-free by the custom accessors below.
    /// </summary>
    private EventHandler<ENetDeviceEventArgs> deviceFound;

    /// <summary>
    /// Backing delegate for DeviceLost, updated the same way as deviceFound.
    /// </summary>
    private EventHandler<ENetDeviceEventArgs> deviceLost;

    /// <summary>
    /// Constructor, initializes all instance variables.
    /// </summary>
    /// <param name="config">ApplicationsConfiguration in use</param>
    /// <param name="hardware">Hardware settings of the application</param>
    /// <param name="devices">The devices' managing object</param>
    /// <param name="show">The show managing object</param>
    /// <param name="remoteInst">The remotecontrol instance manager</param>
    /// <param name="cooperation">The cooperation manager</param>
    /// <param name="engine">Render engine</param>
    /// <param name="engineFramePositionProvider">Provides information about the current engine frame rate</param>
    /// <param name="instanceSelectedSource">Source of instance selection events</param>
    /// <param name="dateTimeProvider">Provides the current date and time</param>
    /// <param name="platformFeatures">Platform provider</param>
    internal ENetManager(SympholightConfiguration config,
                         ENetSympholightHardwareBase hardware,
                         DevicesManager devices,
                         ShowFileManager show,
                         RemoteInstanceManager remoteInst,
                         CooperationManager cooperation,
                         EngineCore engine,
                         IEngineFramePositionProvider engineFramePositionProvider,
                         IInstanceSelectedEventSource instanceSelectedSource,
                         IDateTimeProvider dateTimeProvider,
                         IPlatformFeatures platformFeatures)
    {
      this.config = config;
      this.hardware = hardware;
      this.devices = devices;
      this.show = show;
      this.remoteInst = remoteInst;
      this.cooperation = cooperation;
      this.engine = engine;
      this.engineFramePositionProvider = engineFramePositionProvider;
      this.instanceSelectedSource = instanceSelectedSource;
      this.dateTimeProvider = dateTimeProvider;
      this.platformFeatures = platformFeatures;

      // A null LocalName is replaced by a template whose placeholders the LocalName getter
      // expands.
      if (this.config.LocalName == null)
      {
        this.config.LocalName = "${USER}@${COMPUTER}";
      }
      // Seeding the cache hash with one less than the real hash ensures the first LocalName read
      // sees a mismatch and expands the template.
      this.cachedLocalNameHashCode = this.config.LocalName.GetHashCode() - 1;
      // Session keys and show info on the ports follow the show, so both events must be hooked
      // before any port exists.
      this.show.ShowLoaded += this.show_ShowLoaded;
      this.show.ShowSaved += this.show_ShowSaved;
    }

    /// <summary>
    /// Gets or sets the interface filter.
    /// </summary>
    public string[] InterfaceFilter
    {
      get
      {
        return interfaceFilter;
      }

      set
      {
        // A changed filter only takes effect on ports at the next scan, so one is forced below
        // while enabled.
        interfaceFilter = value;

        if (enabled)
        {
          // Passing this as sender makes the reconciliation log ports it removes as "Closing"
          // rather than "Lost connection".
          ExtendedNetworkChange_NetworkAddressChanged(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets the amount of packages that were too late to be processed.
    /// </summary>
    public int LateDatagrams
    {
      get
      {
        // Sums the counters of all current ports under portSync; with no ports the result is 0.
        int lateDatagrams = 0;
        lock (portSync)
        {
          for (int i = 0; i < ports.Count; i++)
          {
            ENetManagerPort port = ports[i];
            lateDatagrams += port.Port.LateDatagrams;
          }
        }
        return lateDatagrams;
      }
    }

    /// <summary>
    /// Gets a list of all IP addresses in the local network that support ENet.
    /// </summary>
    public List<IPAddress> LocalIPsWithEnet
    {
      get
      {
        return localIPsWithEnet;
      }
    }

    #region IENetSympholightDataProvider

    /// <summary>
    /// Gets or sets the automatic node replacement mode.
    /// </summary>
    bool IENetSympholightDataProvider.AutomaticNodeReplacementMode
    {
      get
      {
        // The getter and setter both use the startup setting; the setter goes through the
        // ISympholightConfiguration interface.
        return config.AutomaticNodeReplacementModeOnStartup;
      }

      set
      {
        ((ISympholightConfiguration)config).AutomaticNodeReplacementModeOnStartup = value;
      }
    }

    /// <summary>
    /// Gets the configuration.
    /// </summary>
    SympholightConfiguration IENetSympholightDataProvider.Configuration => config;

    /// <summary>
    /// Gets the platform features.
    /// </summary>
    IPlatformFeatures IENetSympholightDataProvider.PlatformFeatures => platformFeatures;

    /// <summary>
    /// Gets the date time provider.
    /// </summary>
    IDateTimeProvider IENetSympholightDataProvider.DateTimeProvider => dateTimeProvider;

    /// <summary>
    /// Gets the local name.
    /// </summary>
    string IENetSympholightDataProvider.LocalName
    {
      get
      {
        // Convert Environment variables
        if (config.LocalName == null)
        {
          // Same default as in the constructor, in case LocalName was set back to null later.
          config.LocalName = "${USER}@${COMPUTER}";
        }
        // Re-expands only when the template's hash changes. Example: for user "op" on machine
        // "stage1", "${USER}@${COMPUTER}" becomes "op@stage1", and later reads return the cached
        // string until LocalName changes.
        int hashCode = config.LocalName.GetHashCode();
        if (hashCode != cachedLocalNameHashCode)
        {
          // The replacements are chained, so a template with only one of the placeholders expands
          // just that one.
          cachedLocalName = config.LocalName.Replace("${USER}", Environment.UserName).Replace("${COMPUTER}", Environment.MachineName);
          cachedLocalNameHashCode = hashCode;
        }
        return cachedLocalName;
      }
    }

    /// <summary>
    /// Gets the hardware.
    /// </summary>
    ENetSympholightHardwareBase IENetSympholightDataProvider.HardwareBase => hardware;

    /// <summary>
    /// Gets engine start time.
    /// </summary>
    long IENetSympholightDataProvider.EngineStartTime => engine.StartTime;

    /// <summary>
    /// Gets engine position.
    /// </summary>
    long IENetSympholightDataProvider.EnginePosition => engine.Position;

    /// <summary>
    /// Gets engine FPS.
    /// </summary>
    byte IENetSympholightDataProvider.EngineFps => (byte)(1000000L / engine.UpdateInterval);

    /// <summary>
    /// Gets or sets master clock distance.
    /// </summary>
    ushort IENetSympholightDataProvider.MasterClockDistance
    {
      get => cooperation.GetMasterClockDistance();
      set => cooperation.SetMasterClockDistance(value);
    }

    /// <summary>
    /// Occurs when a device is found on the network.
    /// </summary>
    public event EventHandler<ENetDeviceEventArgs> DeviceFound
    {
      add
      {
        // Lock-free subscribe: combine onto a snapshot and publish with CompareExchange, retrying
        // when another thread changed the field in between, so no concurrent add or remove is
        // lost.
        var newHandler = this.deviceFound;
        EventHandler<ENetDeviceEventArgs> cmp;
        do
        {
          cmp = newHandler;
          var value2 = (EventHandler<ENetDeviceEventArgs>)Delegate.Combine(cmp, value);
          newHandler = Interlocked.CompareExchange(ref this.deviceFound, value2, cmp);
        } while (newHandler != cmp);
      }

      remove
      {
        // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is not
        // subscribed leaves the delegate unchanged.
        var newHandler = this.deviceFound;
        EventHandler<ENetDeviceEventArgs> cmp;
        do
        {
          cmp = newHandler;
          var value2 = (EventHandler<ENetDeviceEventArgs>)Delegate.Remove(cmp, value);
          newHandler = Interlocked.CompareExchange(ref this.deviceFound, value2, cmp);
        } while (newHandler != cmp);
      }
    }

    /// <summary>
    /// Occurs when a device is lost connection to the network.
    /// </summary>
    public event EventHandler<ENetDeviceEventArgs> DeviceLost
    {
      add
      {
        // Same lock-free compare-and-swap pattern as DeviceFound.add.
        var newHandler = this.deviceLost;
        EventHandler<ENetDeviceEventArgs> cmp;
        do
        {
          cmp = newHandler;
          var value2 = (EventHandler<ENetDeviceEventArgs>)Delegate.Combine(cmp, value);
          newHandler = Interlocked.CompareExchange(ref this.deviceLost, value2, cmp);
        } while (newHandler != cmp);
      }

      remove
      {
        // Same lock-free compare-and-swap pattern as DeviceFound.remove.
        var newHandler = this.deviceLost;
        EventHandler<ENetDeviceEventArgs> cmp;
        do
        {
          cmp = newHandler;
          var value2 = (EventHandler<ENetDeviceEventArgs>)Delegate.Remove(cmp, value);
          newHandler = Interlocked.CompareExchange(ref this.deviceLost, value2, cmp);
        } while (newHandler != cmp);
      }
    }

    /// <summary>
    /// Enables the network interface.
    /// </summary>
    public void Enable()
    {
      // A repeated Enable is a no-op, so ports and event subscriptions are not duplicated.
      if (enabled)
      {
        return;
      }

      for (int i = 0; i < NetworkInterface.GetAllNetworkInterfaces().Length; i++)
      {
        NetworkInterface iface = NetworkInterface.GetAllNetworkInterfaces()[i];
        // Only Ethernet and Wi-Fi interfaces are considered; loopback, tunnel and other types are
        // skipped here and in the address-change handler.
        if (iface.NetworkInterfaceType != NetworkInterfaceType.Ethernet && iface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
        {
          continue;
        }

        if (iface.OperationalStatus != OperationalStatus.Up)
        {
          continue;
        }

        // Each tuple holds an IPv4 address (Item1) and its subnet mask (Item2).
        IList<Tuple<IPAddress, IPAddress>> ips = ENetPort.GetIPv4Info(iface);
        PhysicalAddress pa = iface.GetPhysicalAddress();
        for (int x = 0; x < ips.Count; x++)
        {
          Tuple<IPAddress, IPAddress> info = ips[x];
          bool validForEnet = true;
          // Addresses listed in InterfaceFilter are skipped entirely.
          if (!this.InterfaceMatchesFilter(info.Item1))
          {
            for (int y = 0; y < x; y++)
            {
              Tuple<IPAddress, IPAddress> info2 = ips[y];
              if (info2.Item2.Equals(info.Item2) && ENetPort.SubnetEquals(info.Item1, info2.Item1, info.Item2))
              {
                validForEnet = false;
                break;
              }
            }
            if (this.AddNetworkInterface(string.Format("{0}: {1}", iface.Name, iface.Description), pa, info.Item1, info.Item2, validForEnet))
            {
              // Only addresses whose port actually opened are recorded.
              LocalIPsWithEnet.Add(info.Item1);
            }
          }
        }
      }
      // Address changes are watched only after the initial scan, so the handler never runs against
      // a half-built port list.
      ExtendedNetworkChange.NetworkAddressChanged += this.ExtendedNetworkChange_NetworkAddressChanged;
      enabled = true;
    }

    /// <summary>
    /// Disables the network interface.
    /// </summary>
    public void Disable()
    {
      if (!enabled)
      {
        return;
      }

      // Unsubscribing first keeps an address-change event from creating new ports while the old
      // ones are being shut down.
      ExtendedNetworkChange.NetworkAddressChanged -= this.ExtendedNetworkChange_NetworkAddressChanged;

      // Disable ENet
      List<ENetManagerPort> managerPorts;
      lock (portSync)
      {
        // The port list is copied and cleared under the lock, and the ports are disabled outside
        // it, so the lock is not held during port shutdown.
        managerPorts = new List<ENetManagerPort>(ports);
        ports.Clear();
      }
      foreach (ENetManagerPort managerPort in managerPorts)
      {
        managerPort.DisableTimer();
        managerPort.Port.Disable();
      }
      // The managed device list is left untouched; devices stay known across Disable and Enable.
      this.LocalIPsWithEnet.Clear();
      enabled = false;
    }

    /// <summary>
    /// Gets the local performance index.
    /// </summary>
    /// <returns>The local performance index</returns>
    public uint GetLocalPerformanceIndex()
    {
      return platformFeatures.GetPerformanceIndex();
    }
    #endregion

    /// <summary>
    /// Gets all devices known from this manager.
    /// </summary>
    /// <returns>A list of managed Sympholight devices</returns>
    public IManagedENetInterface[] GetDeviceArray()
    {
      lock (deviceSync)
      {
        // Returns a snapshot copy, so callers can iterate it while discovery keeps changing the
        // list.
        return deviceList.ToArray();
      }
    }

    /// <summary>
    /// Creates the local device configuration.
    /// </summary>
    /// <returns>A LocalDeviceConfigurationSympholight instance</returns>
    internal LocalDeviceConfigurationSympholight CreateLocalDeviceConfiguration()
    {
      IENetSympholightDataProvider dataProvider = this;

      // Create properties
      StringPropertyDescriptor propName = new StringPropertyDescriptor(ENetPropertyNames.NAME, PropertyAccess.Write, true, DeviceIcon.Computer, string.Empty, 64);

      // Get platform network port setting and init where null
      NetworkPortSettings platformPortSettings1 = dataProvider.PlatformFeatures.NetworkPort1Settings ?? new NetworkPortSettings();
      NetworkPortSettings platformPortSettings2 = dataProvider.PlatformFeatures.NetworkPort2Settings ?? new NetworkPortSettings();

      // Range of temperature sensors
      Tuple<double, double> tempSensor1Range = engineFramePositionProvider.GetTemperatureSensorRange(dataProvider.HardwareBase, TemperatureSensorIndex.TemperatureSensor1);
      Tuple<double, double> tempSensor2Range = engineFramePositionProvider.GetTemperatureSensorRange(dataProvider.HardwareBase, TemperatureSensorIndex.TemperatureSensor2);
      // Sensor ranges are sent in millikelvin: a range of 273.15 to 353.15 becomes 273150 and
      // 353150 after multiplying by 1000 and truncating. A null range sends 0 for both bounds.
      ENetTemperature temp1 = new ENetTemperature
      {
        MinValue = tempSensor1Range != null ? (int)(tempSensor1Range.Item1 * 1000) : 0,
        MaxValue = tempSensor1Range != null ? (int)(tempSensor1Range.Item2 * 1000) : 0,
        Prefix = ENetPrefix.Milli,
        Unit = ENetUnit.Kelvin
      };
      // Range of temperature sensors
      ENetTemperature temp2 = new ENetTemperature
      {
        MinValue = tempSensor2Range != null ? (int)(tempSensor2Range.Item1 * 1000) : 0,
        MaxValue = tempSensor2Range != null ? (int)(tempSensor2Range.Item2 * 1000) : 0,
        Prefix = ENetPrefix.Milli,
        Unit = ENetUnit.Kelvin
      };

      // Get physical address and ip info
      PhysicalAddress physicalAddress = null;
      ENetManagerPort port;
      // Only the first port supplies MAC address, IP, mask and versions; with no ports these stay
      // null or default(VersionNo).
      lock (this.portSync)
      {
        port = this.ports.FirstOrDefault();
      }
      if (port != null)
      {
        physicalAddress = port.Port.PhysicalAddress;
      }

      // Create configuration
      LocalDeviceConfigurationSympholightInitializer initializer = new LocalDeviceConfigurationSympholightInitializer
      {
        Name = dataProvider.LocalName,
        Temperature1 = temp1,
        Temperature2 = temp2,
        ErrorCodes = ENetSympholightSystemStatus.None,
        SystemTime = this.dateTimeProvider.Now,
        MacAddress = physicalAddress,
        Instance = dataProvider.Configuration.InstanceId,
        Timezone = this.dateTimeProvider.GetTimeZoneInfo(this.config.TimezoneIndex),
        IpAddress = port?.Port.IpAddress,
        SubnetMask = port?.Port.SubnetMask,
        AutoRestoreShow = this.config.AutoRestoreShow,
        SymphonyModeActive = dataProvider.AutomaticNodeReplacementMode,
        EngineFps = dataProvider.EngineFps,
        HardwareInfo = dataProvider.HardwareBase,
        MaximumLogFileAge = (short)this.config.MaximumLogFileAge,
        ShowName = this.show.ShowName,
        ShowSaved = this.show.ShowSaveTimestamp,
        WebserverPort = (ushort)this.config.WebserverPort,
        DeviceVersion = port?.SoftwareVersion ?? default(VersionNo),
        HardwareVersion = port?.HardwareVersion ?? default(VersionNo),
        PerformanceIndex = this.GetLocalPerformanceIndex(),
        NetPort1Configuration = platformPortSettings1.Configuration,
        NetPort1GatewayManagedAddress = platformPortSettings1.Gateway.ManagedAddress,
        NetPort1IpManagedAddress = platformPortSettings1.IpAddress.ManagedAddress,
        NetPort1SubnetMaskManagedAddress = platformPortSettings1.SubnetMask.ManagedAddress,
        NetPort2Configuration = platformPortSettings2.Configuration,
        NetPort2GatewayManagedAddress = platformPortSettings2.Gateway.ManagedAddress,
        NetPort2IpManagedAddress = platformPortSettings2.IpAddress.ManagedAddress,
        NetPort2SubnetMaskManagedAddress = platformPortSettings2.SubnetMask.ManagedAddress
      };
      // The name descriptor is passed separately; it is writable with a 64-character limit.
      LocalDeviceConfigurationSympholight deviceConfig = new LocalDeviceConfigurationSympholight(initializer, propName);
      return deviceConfig;
    }

    /// <summary>
    /// Sends an ENet message to all other devices
    /// </summary>
    /// <param name="message">The message to send</param>
    internal void SendMessageToAll(IENet2Message message)
    {
      // The lock is held for all sends, so the port list cannot be swapped halfway; a message goes
      // out once per port on that port's device broadcast address.
      lock (portSync)
      {
        for (int i = 0; i < ports.Count; i++)
        {
          ENetManagerPort mPort = ports[i];
          mPort.Port.SendMessage(message, mPort.Port.DeviceBroadcast, 0, 0, 1);
        }
      }
    }

    /// <summary>
    /// Produces "&lt;type name&gt; &lt;name&gt; (Sn: &lt;identifier&gt;) &lt;info&gt;" for device
    /// log lines.
    /// </summary>
    private static string CreateLogDeviceString(IManagedENetInterface device, string info)
    {
      return string.Format("{0} {1} (Sn: {2}) {3}", ENetDeviceNames.GetDeviceTypeName(device), device.Name, device.GetIdentifierString(), info);
    }

    /// <summary>
    /// Logs device information.
    /// </summary>
    /// <param name="device">The device</param>
    /// <param name="remoteInfo">Device remote info text</param>
    private static void LogDeviceInfo(IManagedENetInterface device, RemoteENetDevice remoteInfo)
    {
      // A device reached without a usable IP is logged at error level rather than info.
      if (remoteInfo.CanUseIp)
      {
        Logger.Info(CreateLogDeviceString(device, string.Format("connected at address {0}", remoteInfo.IpAddress)));
      }
      else
      {
        Logger.Error(CreateLogDeviceString(device, string.Format("connected without IP at address {0}", remoteInfo.IpAddress)));
      }
    }

    private bool InterfaceMatchesFilter(IPAddress ip)
    {
      string[] ifilter = this.interfaceFilter;
      return ifilter != null && ifilter.Contains(ip.ToString());
    }

    /// <summary>
    /// Finds a affected network interface for a device from the device list.
    /// </summary>
    /// <param name="remoteInfo">Remote device info</param>
    /// <returns>Managed device</returns>
    private IManagedENetInterface FindDeviceInterface(RemoteENetDevice remoteInfo)
    {
      // Returns the first device whose Represents accepts the remote info, or null. The lock is
      // reentrant, so callers that already hold deviceSync may call this.
      lock (deviceSync)
      {
        for (int i = 0; i < deviceList.Count; i++)
        {
          IManagedENetInterface device = deviceList[i];
          if (device.Represents(remoteInfo))
          {
            return device;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Event handler if an ip address changed.
    /// </summary>
    /// <param name="sender">Object sending the event</param>
    /// <param name="e">Event arguments</param>
    private void ExtendedNetworkChange_NetworkAddressChanged(object sender, EventArgs e)
    {
      // Create diagnostics list
      List<NetworkInterface> currentIfaceList = new List<NetworkInterface>();

      // Get all valid interfaces
      NetworkInterface[] ifaces = NetworkInterface.GetAllNetworkInterfaces();
      // Same type and status filter as Enable: only Ethernet or Wi-Fi interfaces that are up.
      for (int i = 0; i < ifaces.Length; i++)
      {
        NetworkInterface iface = ifaces[i];
        if (iface.NetworkInterfaceType != NetworkInterfaceType.Ethernet && iface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
        {
          continue;
        }

        if (iface.OperationalStatus != OperationalStatus.Up)
        {
          continue;
        }
        currentIfaceList.Add(iface);
      }

      List<ENetManagerPort> nextENetManagerPortList;
      List<ENetManagerPort> newPorts;
      List<Tuple<string, PhysicalAddress, IPAddress, IPAddress>> remaining;

      lock (portSync)
      {
        // Works on a copy; ports that are reused are removed from this copy, and whatever is left
        // afterwards is shut down.
        nextENetManagerPortList = new List<ENetManagerPort>(ports);
      }

      // Create
      newPorts = new List<ENetManagerPort>();
      remaining = new List<Tuple<string, PhysicalAddress, IPAddress, IPAddress>>();

      // Iterate valid interfaces
      for (int i = 0; i < currentIfaceList.Count; i++)
      {
        NetworkInterface iface = currentIfaceList[i];

        // Get ips
        IList<Tuple<IPAddress, IPAddress>> ips = ENetPort.GetIPv4Info(iface);
        PhysicalAddress pa = iface.GetPhysicalAddress();
        for (int x = 0; x < ips.Count; x++)
        {
          ENetManagerPort existingPort = null;
          Tuple<IPAddress, IPAddress> info = ips[x];
          // Filtered addresses are neither reused nor opened, so a port whose address was just
          // added to the filter stays in the leftover copy and gets closed.
          if (this.InterfaceMatchesFilter(info.Item1))
          {
            continue;
          }
          // An existing port is reused only if it is enabled and matches MAC address, IP address
          // and subnet mask exactly; any change to one of these closes the old port and opens a
          // new one.
          for (int i2 = 0; i2 < nextENetManagerPortList.Count; i2++)
          {
            ENetManagerPort managerPort = nextENetManagerPortList[i2];
            if (!managerPort.IsEnabled)
            {
              continue;
            }
            if (!managerPort.Port.PhysicalAddress.Equals(pa))
            {
              continue;
            }
            if (!info.Item1.Equals(managerPort.Port.IpAddress))
            {
              continue;
            }
            if (!info.Item2.Equals(managerPort.Port.SubnetMask))
            {
              continue;
            }
            existingPort = managerPort;
            // Removing the match from the copy prevents it being claimed twice and marks it as
            // still needed.
            nextENetManagerPortList.RemoveAt(i2);
            break;
          }
          if (existingPort != null)
          {
            newPorts.Add(existingPort);
          }
          else
          {
            // Interface name and description, MAC, IP and mask are queued so a new port can be
            // opened after the port list is replaced.
            remaining.Add(new Tuple<string, PhysicalAddress, IPAddress, IPAddress>(string.Format("{0}: {1}", iface.Name, iface.Description), pa, info.Item1, info.Item2));
          }
        }
      }

      // The port list and address list are replaced together, so a reader of LocalIPsWithEnet sees
      // only reused ports until the new ones are added below.
      lock (portSync)
      {
        // Set final port list
        this.ports.Clear();
        this.LocalIPsWithEnet.Clear();
        this.ports.AddRange(newPorts);
        this.LocalIPsWithEnet.AddRange(this.ports.Select(mp => mp.Port.IpAddress));
      }

      // Stop network interfaces
      for (int i = 0; i < nextENetManagerPortList.Count; i++)
      {
        // Ports that no longer match any up interface address are stopped: timer first, then the
        // port itself.
        ENetManagerPort managerPort = nextENetManagerPortList[i];
        managerPort.DisableTimer();
        managerPort.Port.Disable();
        // A call from the InterfaceFilter setter passes this and is logged as a deliberate close;
        // system address changes are logged as lost connections.
        if (sender != this)
        {
          Logger.InfoFormat("Lost connection on network interface {0}:{1}", managerPort.Port.IpAddress, 31772);
        }
        else
        {
          Logger.InfoFormat("Closing network interface {0}:{1}", managerPort.Port.IpAddress, 31772);
        }
      }

      // Start network interfaces
      foreach (Tuple<string, PhysicalAddress, IPAddress, IPAddress> rem in remaining)
      {
        // A new address is flagged not valid for ENet when an address already recorded is in the
        // same subnet under the new address's mask. Addresses added earlier in this loop count
        // too.
        bool validForEnet = true;
        foreach (IPAddress ip2 in this.LocalIPsWithEnet)
        {
          if (ENetPort.SubnetEquals(ip2, rem.Item3, rem.Item4))
          {
            validForEnet = false;
            break;
          }
        }
        if (this.AddNetworkInterface(rem.Item1, rem.Item2, rem.Item3, rem.Item4, validForEnet))
        {
          this.LocalIPsWithEnet.Add(rem.Item3);
        }
      }
    }

    private bool AddNetworkInterface(string name, PhysicalAddress pa, IPAddress ip, IPAddress subnetMask, bool validForEnet)
    {
      // The port is enabled right away; if it fails to open, nothing is kept and false tells the
      // caller not to record the address.
      ENetPort port = new ENetPort(name, pa, ip, subnetMask);
      port.Enable();
      if (port.Enabled)
      {
        Logger.InfoFormat("Listen for ENet on network interface {0}:{1} ({2})", port.IpAddress, 31772, name);
      }
      else
      {
        LoggerDetailed.ErrorFormat("Unable to listen for ENet on network interface {0}:{1} ({2})", port.IpAddress, 31772, name);
        return false;
      }
      // Software version comes from this assembly, e.g. 3.2.1500 gives VersionNo(3, 2, 1500); the
      // hardware version is fixed at 1.0.0.
      Version v = Assembly.GetExecutingAssembly().GetName().Version;
      ENetManagerPort managerPort = new ENetManagerPort(port, validForEnet, new VersionNo((byte)v.Major, (byte)v.Minor, (ushort)v.Build), new VersionNo(1, 0, 0), this, this.engineFramePositionProvider, this.instanceSelectedSource, ENetDeviceType.Sympholight_V3);
      // Handler and session data are set before the port joins the list and its timer starts, so
      // its first activity already carries the current show's keys.
      managerPort.OnEvent += this.ManagerPort_OnEvent;
      this.SetSessionForPorts(managerPort);
      lock (portSync)
      {
        ports.Add(managerPort);
        managerPort.EnableTimer();
      }
      // Remote devices the port already lists are passed through the discovery path here, outside
      // portSync, because the event hook may have been attached after they appeared.
      foreach (RemoteENetDevice device in managerPort.Devices)
      {
        this.DeviceManager_DeviceDiscovered(device);
      }
      return true;
    }

    private void ManagerPort_OnEvent(object sender, ENetPortDiscoveryEventArgs e)
    {
      // Only found and excommunicated events are handled; any other event kind is ignored.
      switch (e.Event)
      {
        case ENetDiscoveryEvent.DeviceFound:
          // A new device appeared in the network
          this.DeviceManager_DeviceDiscovered(e.Device);
          break;
        case ENetDiscoveryEvent.DeviceExcommunicated:
          // Excommunicated device
          this.DeviceManager_DeviceExcommunicated(e.Device);
          break;
      }
    }

    /// <summary>
    /// Re-points a managed interface at new remote info. If the remote info has the type that fits
    /// the interface, the old info is disposed and the new one attached; otherwise, including null,
    /// the interface is detached and then the old info disposed. Returns true for any of the four
    /// known interface kinds and false for any other.
    /// </summary>
    private static bool ConnectDeviceWithRemoteInfo(IManagedENetInterface device, RemoteENetDevice remoteInfo)
    {
      RemoteENetDevice oldRemoteInfo = device.Device;
      LiveENet1Interface bluelightIface = device as LiveENet1Interface;
      LiveENet2InterfaceLegacy sympholightIfaceLegacy = device as LiveENet2InterfaceLegacy;
      LiveENet2InterfaceSympl sympholightIface = device as LiveENet2InterfaceSympl;
      LiveENet2InterfaceSympholight sycolightIface = device as LiveENet2InterfaceSympholight;
      if (bluelightIface != null)
      {
        RemoteENet1Device blueLightDevice = remoteInfo as RemoteENet1Device;
        if (blueLightDevice != null)
        {
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          // Reconnect with remote info
          bluelightIface.SetDevice(blueLightDevice);
          return true;
        }
        // Disconnect
        bluelightIface.SetDevice(null);
        // Dispose old remote info
        if (oldRemoteInfo != null)
        {
          oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
        }
        return true;
      }
      if (sympholightIfaceLegacy != null)
      {
        RemoteENet2DeviceLegacy sympholightDevice = remoteInfo as RemoteENet2DeviceLegacy;
        if (sympholightDevice != null)
        {
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          // Reconnect with remote info
          sympholightIfaceLegacy.SetDevice(sympholightDevice);
          return true;
        }
        else
        {
          // Disconnect
          sympholightIfaceLegacy.SetDevice(null);
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          return true;
        }
      }

      if (sympholightIface != null)
      {
        RemoteENet2DeviceSympl sympholightDevice = remoteInfo as RemoteENet2DeviceSympl;
        if (sympholightDevice != null)
        {
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          // Reconnect with remote info
          sympholightIface.SetDevice(sympholightDevice);
          return true;
        }
        else
        {
          // Disconnect
          sympholightIface.SetDevice(null);
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          return true;
        }
      }

      if (sycolightIface != null)
      {
        RemoteENet2DeviceSympholight ic = remoteInfo as RemoteENet2DeviceSympholight;
        if (ic != null)
        {
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          // Reconnect with remote info
          sycolightIface.UpdateDevice(ic);
          return true;
        }
        else
        {
          // Disconnect
          sycolightIface.UpdateDevice(null);
          // Dispose old remote info
          if (oldRemoteInfo != null)
          {
            oldRemoteInfo.DiscoveryDevice.ForceDispose(oldRemoteInfo);
          }
          return true;
        }
      }
      return false;
    }

    private void DeviceManager_DeviceDiscovered(RemoteENetDevice remoteInfo)
    {
      // Create interface
      IManagedENetInterface device = null;

      // Everything that reads or changes deviceList runs under deviceSync; DeviceFound is raised
      // after the lock is released.
      lock (deviceSync)
      {
        // Find device
        device = this.FindDeviceInterface(remoteInfo);

        if (device != null)
        {
          // If a device was already known
          RemoteENetDevice oldRemoteInfo = device.Device;

          if (oldRemoteInfo != null)
          {
            // If the device is connected to the system by IP, but the not the remote info is not
            if (oldRemoteInfo.CanUseIp && !remoteInfo.CanUseIp)
            {
              // Ignore this info, will be disposed later
              remoteInfo.DiscoveryDevice.ForceDispose(remoteInfo);
              device = null;
            }
            else if (remoteInfo is RemoteENet2DeviceSympholight)
            {
              // New version without asking
              Logger.InfoFormat("Device {0} connected to hardware {1} with an ip address ({2}) is a newer version. Replacing it automatically.", oldRemoteInfo.Name, remoteInfo.DiscoveryDevice.Port.NetworkDescription, remoteInfo.IpAddress);
              (device as LiveENet2InterfaceSympholight)?.UpdateDevice((RemoteENet2DeviceSympholight)remoteInfo);
              device = null;
            }
            else
            {
              // If the device can be reconnected
              if (oldRemoteInfo.ConnectionUnreliable)
              {
                if (ConnectDeviceWithRemoteInfo(device, remoteInfo))
                {
                  Logger.InfoFormat("Discovered new connection to {0} at {1}, making old connection at {2} obsolete", oldRemoteInfo.Name, oldRemoteInfo.DiscoveryDevice.Port.NetworkDescription, remoteInfo.DiscoveryDevice.Port.NetworkDescription);
                }
                else
                {
                  device = null;
                }
              }
              else
              {
                // Ignore this info, will be disposed later
                remoteInfo.DiscoveryDevice.ForceDispose(remoteInfo);
                device = null;
              }
            }
          }
          else
          {
            // A known device without remote info (for example after a lost connection) is
            // re-attached, and DeviceFound is raised for it again below.
            ConnectDeviceWithRemoteInfo(device, remoteInfo);
            LogDeviceInfo(device, remoteInfo);
          }
          // Return if the device can not be connected
          if (device == null)
          {
            return;
          }
        }
        else
        {
          RemoteENet1Device rdb = remoteInfo as RemoteENet1Device;
          RemoteENet2DeviceLegacy rd2b = remoteInfo as RemoteENet2DeviceLegacy;
          RemoteENet2DeviceSympl rd2sb = remoteInfo as RemoteENet2DeviceSympl;
          RemoteENet2DeviceSympholight rds = remoteInfo as RemoteENet2DeviceSympholight;

          // An unknown device gets an interface of the kind that fits its remote info type; remote
          // info of any other type creates nothing and raises no event.
          if (rdb != null)
          {
            device = new LiveENet1Interface(this.devices, rdb);
          }
          else if (rd2b != null)
          {
            device = new LiveENet2InterfaceLegacy(this.devices, rd2b);
          }
          else if (rd2sb != null)
          {
            device = new LiveENet2InterfaceSympl(this.devices, rd2sb);
          }
          else if (rds != null)
          {
            device = new LiveENet2InterfaceSympholight(this.devices, this.remoteInst, this.cooperation, rds);
          }

          if (device != null)
          {
            deviceList.Add(device);

            // Handle remote info
            LogDeviceInfo(device, remoteInfo);
          }
        }
      }

      // Notify observers
      if (device != null)
      {
        this.deviceFound?.Invoke(this, new ENetDeviceEventArgs(device));
      }
    }

    private void DeviceManager_DeviceExcommunicated(RemoteENetDevice remoteInfo)
    {
      // Remote device lost its connection
      ENetDeviceEventArgs eventArgs = null;
      // Lock order is deviceSync then portSync, matching the rest of this class.
      lock (deviceSync)
      {
        // Find device
        IManagedENetInterface device = this.FindDeviceInterface(remoteInfo);
        if (device == null)
        {
          // Excommunication of a device that was never mapped is ignored.
          return;
        }
        // Find unused remote device to replace the excommunicated one
        RemoteENetDevice remoteDevice = null;
        lock (portSync)
        {
          // Searches all ports for another IP-capable remote device of the same type that the
          // managed device represents. The break at the top of each port pass stops after the
          // first port with a match; inside one port the last match wins.
          for (int j = 0; j < ports.Count; j++)
          {
            ENetManagerPort mPort = ports[j];
            if (remoteDevice != null)
            {
              break;
            }

            // Iterate through detected remote devices
            IList<RemoteENetDevice> rDevices = mPort.Devices;
            for (int i = 0; i < rDevices.Count; i++)
            {
              RemoteENetDevice rDevice = rDevices[i];

              // Check compatibility of device type
              if (rDevice.DeviceType != device.ENetDeviceType)
              {
                continue;
              }
              if (!rDevice.CanUseIp)
              {
                continue;
              }
              if (!device.Represents(rDevice))
              {
                continue;
              }
              // Device match!
              remoteDevice = rDevice;
            }
          }
        }
        // Try to reconnect?
        if (device.Device != remoteDevice)
        {
          // Reconnection counts only if an attach took place to a real candidate; an unknown
          // interface kind also ends in DeviceLost.
          if (ConnectDeviceWithRemoteInfo(device, remoteDevice) && remoteDevice != null)
          {
            Logger.Info(CreateLogDeviceString(device, "Reconnected to discovered device"));
            return;
          }
          else
          {
            Logger.Warn(CreateLogDeviceString(device, "Lost connection"));
            eventArgs = new ENetDeviceEventArgs(device);
          }
        }
      }

      // Notify observers
      if (eventArgs != null)
      {
        // Raised outside the locks so handlers can call back into this manager.
        this.deviceLost?.Invoke(this, eventArgs);
      }
    }

    /// <summary>
    /// Gives each given port session keys derived from the current show id plus the show's save id,
    /// timestamp and name.
    /// </summary>
    private void SetSessionForPorts(params ENetManagerPort[] ports)
    {
      // Get id
      byte[] pck = this.show.ShowId.ToByteArray();
      // Create session key
      uint pk = (uint)pck[13] << 24 | (uint)pck[1] << 16 | (uint)pck[9] << 8 | pck[6];
      uint key = (uint)pck[15] << 24 | (uint)pck[4] << 16 | (uint)pck[12] << 8 | pck[7];
      // Create show info
      for (int i = 0; i < ports.Length; i++)
      {
        ENetManagerPort port = ports[i];
        port.SessionPublicKey = pk;
        port.SessionPrivateKey = key;
        port.ShowSaveId = this.show.ShowSavedId;
        port.ShowTimestamp = this.show.ShowSaveTimestamp;
        port.ShowName = this.show.ShowName;
      }
    }

    private void show_ShowLoaded(object sender, EventArgs e)
    {
      // Create session keys
      ENetManagerPort[] managerPorts;
      // A snapshot is taken under the lock and the ports are updated outside it.
      lock (portSync)
      {
        managerPorts = ports.ToArray();
      }
      this.SetSessionForPorts(managerPorts);
    }

    private void show_ShowSaved(object sender, EventArgs e)
    {
      // A save changes only the save id and timestamp; session keys and show name stay as set by
      // the last load.
      lock (portSync)
      {
        for (int i = 0; i < ports.Count; i++)
        {
          ENetManagerPort mp = ports[i];
          mp.ShowSaveId = this.show.ShowSavedId;
          mp.ShowTimestamp = this.show.ShowSaveTimestamp;
        }
      }
    }
  }

}

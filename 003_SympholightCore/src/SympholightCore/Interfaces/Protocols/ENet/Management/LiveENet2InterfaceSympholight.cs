/*
 * Wraps one remote ENet2 instance as a live device interface keyed by the instance's Guid, and
 * links it to the cooperation layer. AttachDevice moves event subscriptions, the indication
 * channel and the list of alternative routes from an old device to a new one. Messages from the
 * main device and from every alternative route pass through one handler, which feeds the remote
 * instance manager, then the cooperation manager, then registered listeners. Configuration changes
 * are compared against cached values to raise name and performance-index change events. File
 * upload and firmware update are reported as unsupported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Torverex.Base.Diagnostics;
using Torverex.Base.Utils;
using Torverex.Devices;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using SympholightCore.Controllers.RemoteControl;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;
using StaticContentHandlers;

namespace SympholightCore.Interfaces.Protocols.ENet.Management
{
  public class LiveENet2InterfaceSympholight : LiveENetInterface<System.Guid>
  {
    /// <summary>
    /// Asked for an indication channel when a device is attached, told when an attached device is
    /// replaced, and given every received message together with this interface.
    /// </summary>
    protected readonly RemoteInstanceManager _remoteInstanceManager;
    private readonly CooperationManager _cooperationManager;

    private CooperationDevice _cooperationDevice;
    /// <summary>
    /// Name last reported through FireDeviceNameChanged. It starts empty, so the first
    /// configuration change with a non-empty name reports a change from "" to that name.
    /// </summary>
    private string _lastName = string.Empty;

    private uint _performanceIndex;
    /// <summary>
    /// Extra routes to the same instance. Each entry is subscribed to OnENet2MessageReceived while
    /// it is listed, and unsubscribed when AttachDevice replaces the device.
    /// </summary>
    private List<RemoteDeviceInstance> _alternativeDevices = new List<RemoteDeviceInstance>();
    /// <summary>
    /// Backing delegates for the explicitly implemented event and for the internal add/remove
    /// methods; null means no listeners.
    /// </summary>
    private EventHandler<ValueChangedEventArgs<uint>> _performanceIndexChanged;
    private EventHandler<ENet2MessageReceivedEventArgs> _messageReceived;

    /// <summary>
    /// The cooperation device this interface is assigned to
    /// </summary>
    public CooperationDevice CooperationDevice
    {
      get { return _cooperationDevice; }
      private set { _cooperationDevice = value; }
    }

    /// <summary>
    /// The performance index
    /// </summary>
    public uint PerformanceIndex
    {
      get { return _performanceIndex; }
      private set { _performanceIndex = value; }
    }

    /// <summary>
    /// All IP addresses we're aware of which can be used to contact this device
    /// </summary>
    public IEnumerable<IPAddress> AlternativeIpAddresses
    {
      // Deferred query over the live list, so each enumeration yields the addresses listed at that
      // moment, not when the property was read.
      get { return _alternativeDevices.Select(device => device.IpAddress); }
    }

    /// <summary>
    /// Initializes a new <see cref="LiveENet2InterfaceSympholight" />.
    /// </summary>
    /// <param name="deviceManager">Device manager</param>
    /// <param name="remoteInstanceManager">Remote instance manager</param>
    /// <param name="cooperationManager">Cooperation manager</param>
    /// <param name="remoteSympholightDevice"></param>
    internal LiveENet2InterfaceSympholight(DevicesManager deviceManager, RemoteInstanceManager remoteInstanceManager, CooperationManager cooperationManager, RemoteDeviceInstance remoteSympholightDevice)
      : base(deviceManager, remoteSympholightDevice, LiveDeviceType.ENET2)
    {
      _remoteInstanceManager = remoteInstanceManager;
      _cooperationManager = cooperationManager;

      // Checked after the base constructor has already received the device, but before any member
      // of it is read here.
      if (remoteSympholightDevice == null)
        throw new ArgumentNullException("remoteSympholightDevice");

      // RepresentsInternal matches against this Identifier and AssignCooperationDevice copies it
      // into HardwareId. It is set before AttachDevice hands this interface to the remote instance
      // manager.
      Identifier = remoteSympholightDevice.InstanceId;

      AttachDevice(remoteSympholightDevice);

      // Seeds the cached index without raising PerformanceIndexChanged; later values arrive
      // through OnDeviceConfigurationChanged.
      PerformanceIndex = remoteSympholightDevice.PerformanceIndex;
    }

    /// <summary> Triggered when the public performance index changed </summary>
    public event EventHandler<ValueChangedEventArgs<uint>> PerformanceIndexChanged
    {
      add { _performanceIndexChanged += value; }
      remove { _performanceIndexChanged -= value; }
    }

    /// <summary> Registers a handler triggered when a message is received </summary>
    internal void AddMessageReceivedHandler(EventHandler<ENet2MessageReceivedEventArgs> handler)
    {
      _messageReceived += handler;
    }

    /// <summary> Unregisters a handler triggered when a message is received </summary>
    internal void RemoveMessageReceivedHandler(EventHandler<ENet2MessageReceivedEventArgs> handler)
    {
      _messageReceived -= handler;
    }

    ///<inheritdoc />
    public override bool IsAvailable
    {
      // False when no device is attached or when the device is not an ENet2 device; otherwise both
      // its Available and CanUseIp flags must hold.
      get { return Device is RemoteENet2Device && ((RemoteENet2Device)Device).Available && ((RemoteENet2Device)Device).CanUseIp; }
    }

    ///<inheritdoc />
    public override bool SupportsFileUpload()
    {
      return false;
    }

    ///<inheritdoc />
    public override bool IsFirmwareUpdateAvailable(out bool isCriticalUpdate, out VersionNo newerVersion)
    {
      // The out parameters must be assigned even though this interface never offers a firmware
      // update.
      isCriticalUpdate = false;
      newerVersion = VersionNo.Empty;

      return false;
    }

    ///<inheritdoc />
    public override bool UpdateFirmware(object token, bool retryOnError, bool ignorePreviousVersion)
    {
      return false;
    }

    ///<inheritdoc />
    public override void AssignSystemDevice(SystemDevice systemDevice)
    {
    }

    /// <summary>
    /// Assigns a cooperation device to this live device interface
    /// </summary>
    /// <param name="cooperationDevice">Cooperation device</param>
    public void AssignCooperationDevice(CooperationDevice cooperationDevice)
    {
      // Stamps the cooperation device with this instance's id before storing it. A null argument
      // throws here, leaving the current assignment unchanged.
      cooperationDevice.HardwareId = Identifier;

      CooperationDevice = cooperationDevice;
    }

    ///<inheritdoc />
    public override void RemoveSystemDevice()
    {
    }

    /// <summary>
    /// Removes the cooperation device attached to this live device interface
    /// </summary>
    public void RemoveCooperationDevice()
    {
      CooperationDevice = null;
    }

    /// <summary>
    /// Disconnect interfaces
    /// </summary>
    public void DisconnectInterfaces()
    {
    }

    ///<inheritdoc />
    protected override ENetFileTransfer CreateFileUpload(object token, string displayName, string fileName, ENetRunlevel requiredRunlevel, bool retryOnError, byte[] data, int initialWaitTime)
    {
      return null;
    }

    ///<inheritdoc />
    protected override string GetFirmwarePassword()
    {
      return null;
    }
    
    internal void AttachDevice(RemoteENet2Device remoteENet2Device)
    {
      // Re-attaching the same device does nothing, so its handlers are never subscribed twice.
      if (remoteENet2Device == Device)
        return;
      
      // Teardown of the previous device: its handlers are removed and its indication channel is
      // cleared. The manager is told this interface's cooperation device is gone, and the
      // alternative routes are unsubscribed and forgotten.
      if (Device is RemoteENet2Device)
      {
        RemoteENet2Device oldDevice = (RemoteENet2Device)Device;
        
        oldDevice.ConnectedToChanged -= OnConnectedToChanged;
        oldDevice.DeviceConfiguration.Changed -= OnDeviceConfigurationChanged;
        oldDevice.ENet2MessageReceived -= OnENet2MessageReceived;

        if (oldDevice.DeviceConfiguration is ENet2DeviceConfigurationSympholight)
          ((ENet2DeviceConfigurationSympholight)oldDevice.DeviceConfiguration).SetIndicationChannel(null);

        _remoteInstanceManager.OnCooperationDeviceNotFound(this);

        foreach (RemoteDeviceInstance alternativeDevice in _alternativeDevices)
          alternativeDevice.ENet2MessageReceived -= OnENet2MessageReceived;

        _alternativeDevices.Clear();
      }

      // Swaps the base class's device reference between teardown and setup. A null argument leaves
      // the interface with no device and no subscriptions.
      base.SetDevice(remoteENet2Device);

      if (remoteENet2Device != null)
      {
        remoteENet2Device.ConnectedToChanged += OnConnectedToChanged;
        remoteENet2Device.DeviceConfiguration.Changed += OnDeviceConfigurationChanged;
        remoteENet2Device.ENet2MessageReceived += OnENet2MessageReceived;

        // Only Dmx and ULight2 hardware bases get an indication channel from the manager. Other
        // hardware bases, and configurations of other types, get none set here.
        if (remoteENet2Device.DeviceConfiguration is ENet2DeviceConfigurationSympholight)
        {
          ENetSympholightHardwareBase hardware = remoteENet2Device.DeviceConfiguration.GetPropertyValue<ENetSympholightHardwareBase>(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);

          if (hardware == ENetSympholightHardwareBase.Dmx || hardware == ENetSympholightHardwareBase.ULight2)
            ((ENet2DeviceConfigurationSympholight)remoteENet2Device.DeviceConfiguration).SetIndicationChannel(_remoteInstanceManager.GetChannelFor(this));
        }
      }
    }

    /// <summary>
    /// Registers an additional interface to this one
    /// </summary>
    /// <param name="alternativeDevice">Device interface</param>
    internal void AddAlternativeDevice(RemoteDeviceInstance alternativeDevice)
    {
      bool contains = false;

      for (int i = 0; i < _alternativeDevices.Count; i++)
      {
        // Duplicates are found by comparing DiscoveryDevice with ==, not by comparing the
        // instances themselves. A duplicate is ignored, so a message arriving through that source
        // does not run OnENet2MessageReceived twice.
        if (_alternativeDevices[i].DiscoveryDevice == alternativeDevice.DiscoveryDevice)
        {
          contains = true;
          break;
        }
      }

      if (!contains)
      {
        _alternativeDevices.Add(alternativeDevice);
        alternativeDevice.ENet2MessageReceived += OnENet2MessageReceived;
      }
    }

    /// <summary>
    /// Determines whether this interface represents a particular device channel
    /// </summary>
    /// <param name="device">Device</param>
    /// <returns>True/False</returns>
    public override bool RepresentsInternal(RemoteENetDevice device)
    {
      // Matches by instance id, so any RemoteDeviceInstance with the same id counts, including an
      // alternative route; other device types never match.
      return device is RemoteDeviceInstance && ((RemoteDeviceInstance)device).InstanceId == Identifier;
    }
    
    private void OnENet2MessageReceived(object source, ENet2MessageReceivedEventArgs e)
    {
      // Each message, from the main device or any alternative, first lets the remote instance
      // manager link this interface to a cooperation device. It then goes to the cooperation
      // manager, and last to handlers added through AddMessageReceivedHandler, with this interface
      // as sender.
      _remoteInstanceManager.SetCooperationDevice(this, e.Message);
      _cooperationManager.OnMessageReceived(this, e.Message);

      if (_messageReceived != null)
        _messageReceived(this, e);
    }

    private void OnDeviceConfigurationChanged(object sender, EventArgs e)
    {
      if (String.Compare(_lastName, Name, StringComparison.InvariantCulture) != 0)
      {
        FireDeviceNameChanged(new ValueChangedEventArgs<string>(_lastName, Name));
        _lastName = Name;
      }

      // Reads from the configuration of the current Device, the one whose Changed event
      // AttachDevice subscribed.
      uint newPerformanceIndex = Device.DeviceConfiguration.GetPropertyValue<uint>(ENet2DeviceConfigurationSympholight.PerformanceIndexProperty);

      if (newPerformanceIndex != PerformanceIndex)
      {
        // The event is raised before the cached value is updated, so a handler reading
        // PerformanceIndex sees the old value. For a change from 3 to 5, the args carry 3 and 5
        // while PerformanceIndex still returns 3.
        OnPerformanceIndexChanged(new ValueChangedEventArgs<uint>(PerformanceIndex, newPerformanceIndex));
        PerformanceIndex = newPerformanceIndex;
      }
    }

    private void OnPerformanceIndexChanged(ValueChangedEventArgs<uint> e)
    {
      if (_performanceIndexChanged != null)
        _performanceIndexChanged(this, e);
    }

    private void OnConnectedToChanged(object sender, ENetDeviceConnectedToChangedEventArgs e)
    {
      // Passes the device's connection change on, unchanged, as an availability change of this
      // interface.
      FireIsAvailableChanged(e);
    }
  }
}

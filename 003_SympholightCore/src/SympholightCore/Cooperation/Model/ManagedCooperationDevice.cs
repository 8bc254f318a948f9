using System;
using System.Diagnostics.CodeAnalysis;
using A;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Devices;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using SympholightCore.Cooperation.Management;

namespace SympholightCore.Cooperation.Model;

/// <summary>
/// Management object that stores DeviceProperty (CoopreationDevice)
/// and its associated LiveDevice object.
/// </summary>
/// <remarks>
/// Instance is generated for each device list display element in InstancesManager.
/// </remarks>
public class ManagedCooperationDevice : IComparable<ManagedCooperationDevice>
{
  #region Fields

  /// <summary>
  /// Reference to the InstancesManager class into which this object is about to be put.
  /// </summary>
  private readonly InstancesManager _instancesManager;

  public SystemDeviceType DeviceType;

  /// <summary>
  /// Device object to be set LiveDevice.
  /// </summary>
  private LiveENet2InterfaceSympholight _liveDevice;

  /// <summary>
  /// Device name used when the device is the local system itself.
  /// </summary>
  private string _selfName;

  private bool _isDeviceNotificationEnabled;

  /// <summary>
  /// Device object that records Configuration file contents.
  /// </summary>
  private CooperationDevice _cooperationDevice;

  private readonly bool _isSelf;

  #endregion

  #region Constructors and Finalizer

  /// <summary>
  /// Constructor when IsShowElement is true. (External device)
  /// </summary>
  /// <param name="instancesManager">InstancesManager instance associated with this object.</param>
  /// <param name="coopreationDevice">Device object that records Configuration file contents.</param>
  /// <exception cref="ArgumentNullException">The argument 'instancesManager' is null.</exception>
  /// <exception cref="ArgumentNullException">The argument 'coopreationDevice' is null.</exception>
  internal ManagedCooperationDevice(InstancesManager instancesManager, CooperationDevice coopreationDevice)
  {
    if (instancesManager == null)
    {
      throw new ArgumentNullException();
    }

    if (coopreationDevice == null)
    {
      throw new ArgumentNullException();
    }

    _instancesManager = instancesManager;
    CooperationDevice = coopreationDevice;
    LiveDevice = null;
    DeviceType = SympholightENetControllerType.Sympholight;
  }

  /// <summary>
  /// Constructor when local system device. (Internal SystemDevice)
  /// </summary>
  /// <param name="instancesManager">InstancesManager instance associated with this object.</param>
  /// <param name="systemSympholight">Interface device object that holds Sympholight configuration.</param>
  /// <exception cref="ArgumentNullException">The argument 'instancesManager' is null.</exception>
  internal ManagedCooperationDevice(InstancesManager instancesManager, ISympholightConfigurationInternal systemSympholight)
  {
    if (instancesManager == null)
    {
      throw new ArgumentNullException();
    }

    CooperationDevice = null;
    LiveDevice = null;

    _isSelf = true;

    _instancesManager = instancesManager;
    _selfName = systemSympholight.Name;
    DeviceType = SympholightENetControllerType.Sympholight;
  }

  /// <summary>
  /// Constructor when outside or system device.
  /// </summary>
  /// <param name="instancesManager">InstancesManager instance associated with this object.</param>
  /// <param name="liveDevice">LiveDevice object.</param>
  /// <exception cref="ArgumentNullException">The argument 'instancesManager' is null.</exception>
  /// <exception cref="ArgumentNullException">The argument 'liveDevice' is null.</exception>
  internal ManagedCooperationDevice(InstancesManager instancesManager, LiveENet2InterfaceSympholight liveDevice)
  {
    if (instancesManager == null)
    {
      throw new ArgumentNullException();
    }

    if (liveDevice == null)
    {
      throw new ArgumentNullException();
    }

    _instancesManager = instancesManager;
    CooperationDevice = null;
    LiveDevice = liveDevice;
    DeviceType = SympholightENetControllerType.Sympholight;
  }

  #endregion

  #region Public Properties

  /// <summary>
  /// Device object that records Configuration file contents.
  /// </summary>
  public CooperationDevice CooperationDevice
  {
    get
    {
      return _cooperationDevice;
    }

    internal set
    {
      _cooperationDevice = value;
    }
  }

  /// <summary>
  /// When true, it indicates that the device itself.
  /// </summary>
  public bool IsSelf => _isSelf;

  /// <summary>
  /// Device object to be set LiveDevice.
  /// </summary>
  public LiveENet2InterfaceSympholight LiveDevice
  {
    get
    {
      return _liveDevice;
    }

    internal set
    {
      // The previous device is kept so the change event can report old and new values after the
      // swap.
      LiveENet2InterfaceSympholight liveDevice = _liveDevice;
      if (_liveDevice != null)
      {
        // Handlers are detached from the outgoing device so its events no longer reach this
        // wrapper once it is replaced.
        _liveDevice.IsDeviceNotificationEnabled = false;
        _liveDevice.IsAvailableChanged -= OnLiveIsAvailableChanged;
        _liveDevice.DeviceNameChanged -= OnLiveDeviceNameChanged;
        _liveDevice.DeviceNotificationOccurred -= OnLiveDeviceNotificationOccurred;
        _liveDevice.PerformanceIndexChanged -= OnLivePerformanceIndexChanged;
        _liveDevice.DeviceStatusChanged -= OnLiveDeviceStatusChanged;
      }

      _liveDevice = value;

      if (_liveDevice != null)
      {
        // A newly attached device takes the wrapper's stored notification setting, so the setting
        // outlives device swaps.
        _liveDevice.IsDeviceNotificationEnabled = _isDeviceNotificationEnabled;
        _liveDevice.IsAvailableChanged += OnLiveIsAvailableChanged;
        _liveDevice.DeviceNameChanged += OnLiveDeviceNameChanged;
        _liveDevice.DeviceNotificationOccurred += OnLiveDeviceNotificationOccurred;
        _liveDevice.PerformanceIndexChanged += OnLivePerformanceIndexChanged;
        _liveDevice.DeviceStatusChanged += OnLiveDeviceStatusChanged;
      }

      // LiveDeviceChanged fires only when the reference changes; assigning the same device again
      // reattaches handlers silently.
      if (liveDevice != value)
      {
        OnLiveDeviceChanged(new ValueChangedEventArgs<LiveDevice>(liveDevice, value));
      }
    }
  }

  /// <summary>
  /// IsDeviceNotificationEnabled of the device managed by the management class.
  /// </summary>
  public bool IsDeviceNotificationEnabled
  {
    get
    {
      return _isDeviceNotificationEnabled;
    }

    set
    {
      // The value is stored even with no live device so a device attached later receives it.
      _isDeviceNotificationEnabled = value;
      if (_liveDevice != null)
      {
        _liveDevice.IsDeviceNotificationEnabled = value;
      }
    }
  }

  /// <summary>
  /// Obtain or set the device name.
  /// </summary>
  /// <remarks>
  /// Obtain the device name of DeviceProperties and LiveDevice depending on the situation.
  /// </remarks>
  public string Name
  {
    get
    {
      var liveDeviceName = this.LiveDevice?.Name;
      var coopreationDeviceName = this.CooperationDevice?.Name;
      // The self name is used only when neither a live nor a configured name exists.
      if (liveDeviceName == null && coopreationDeviceName == null && IsSelf)
      {
        return _selfName?.Replace(A.EHC.H(2433), Environment.UserName).Replace(A.EHC.H(2438), Environment.MachineName) ??
               string.Empty;
      }

      // Equal names, including both null, are shown once.
      if (liveDeviceName == coopreationDeviceName)
      {
        return liveDeviceName;
      }

      if (liveDeviceName == null)
      {
        return coopreationDeviceName;
      }

      if (coopreationDeviceName == null)
      {
        return liveDeviceName;
      }

      // With two differing names the configured name comes first and the live name is wrapped
      // after it.
      return coopreationDeviceName + A.EHC.H(28181) + liveDeviceName + A.EHC.H(24929);
    }

    set
    {
      if (CooperationDevice != null)
      {
        var liveDeviceName = this.LiveDevice?.Name;
        // A value in the combined form built by the getter is trimmed back to the configured part,
        // so writing back a displayed name does not nest the live name.
        if (liveDeviceName != null && value.EndsWith(A.EHC.H(28181) + liveDeviceName + A.EHC.H(24929), StringComparison.Ordinal))
        {
          // The 3 removed beyond the live name's length is the combined length of the two wrapping
          // strings.
          CooperationDevice.Name = value.Substring(0, value.Length - liveDeviceName.Length - 3);
          return;
        }

        // Assigning a null value throws here when a live name exists, because EndsWith is called
        // on it.
        CooperationDevice.Name = value;
      }
      else
      {
        // With no configured device the name goes to the self name, even on a wrapper that is not
        // the self device.
        _selfName = value;
      }
    }
  }

  /// <summary>
  /// Obtain the online status of LiveDevice.
  /// </summary>
  public virtual bool IsOnline => IsSelf || (LiveDevice != null && LiveDevice.IsOnline);

  /// <summary>
  /// Obtain the valid / invalid status of LiveDevice.
  /// </summary>
  public virtual bool IsAvailable => IsSelf || LiveDevice == null || LiveDevice.IsAvailable;

  /// <summary>
  /// It means that related with the appearance of the device.
  /// </summary>
  /// <exception cref="SystemDeviceException">Unable to create SystemDeviceSympholight.</exception>
  public virtual bool IsShowElement
  {
    get
    {
      // A wrapper belongs to the show exactly when it holds a configured device.
      return CooperationDevice != null;
    }

    set
    {
      // Only a real transition calls into the manager; setting the current value does nothing.
      if (!value)
      {
        if (CooperationDevice != null)
        {
          _instancesManager.SympholightRemoved(this);
        }
      }
      else if (CooperationDevice == null)
      {
        _instancesManager.SympholightAdded(this);
      }
    }
  }
  #endregion

  #region Events
  /// <summary>
  /// This event occurs when LiveDevice is replaced with another object.
  /// </summary>
  public event EventHandler<ValueChangedEventArgs<LiveDevice>> LiveDeviceChanged;

  /// <summary>
  /// This event occurs when IsAvailable of LiveDevice changes.
  /// </summary>
  public event EventHandler IsAvailableChanged;

  /// <summary>
  /// This event occurs when LiveDevice's device name is changed.
  /// </summary>
  public event EventHandler<ValueChangedEventArgs<string>> DeviceNameChanged;

  /// <summary>
  /// This event occurs when LiveDevice's DeviceStatus changes.
  /// </summary>
  public event EventHandler<ValueChangedEventArgs<Tuple<int, int, bool>>> DeviceStatusChanged;

  /// <summary>
  /// This event occurs when LiveDevice's PerformanceIndex changes.
  /// </summary>
  public event EventHandler<ValueChangedEventArgs<uint>> PerformanceIndexChanged;

  /// <summary>
  /// When the IDeviceNotifiable notification method of the device managed by the management class is called:
  /// </summary>
  public event EventHandler DeviceNotificationOccurred;
  #endregion

  #region Methods

  /// <summary>
  /// Get the Sympholight device's LocalDeviceConfigurationSympholight LDC.
  /// </summary>
  /// <returns>
  /// Sympholight Peripheral Device Protocol LDC workspace object
  /// </returns>
  public LocalDeviceConfigurationSympholight GetLocalDeviceConfiguration()
  {
    // Any missing link in the chain yields null instead of throwing.
    return _instancesManager?.cooperationManager?.ENetManager?.GetLocalDeviceConfiguration();
  }

  /// <summary>
  /// Compare method for sorting etc.
  /// </summary>
  /// <param name="other">Other ManagedCooperationDevice instance for comparison.</param>
  /// <returns>
  /// 0 when the values are equal.
  /// Returns 1 if the argument object is not assumed to exist after this instance in the sort order.
  /// Returns -1 if the argument object is assumed to appear after this instance in the sort order.
  /// </returns>
  public int CompareTo(ManagedCooperationDevice other)
  {
    // Null names sort last; two null names compare as 1 both ways, so the order between them is
    // not stable.
    if (Name == null)
    {
      return 1;
    }

    // A null other throws here, because its Name is read without a check.
    if (other.Name == null)
    {
      return -1;
    }

    // The order ignores case and culture, so names differing only by case compare equal.
    return string.Compare(Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
  }

  /// <summary>
  /// Return the device name.
  /// </summary>
  /// <remarks>
  /// Return the value of Name property.
  /// </remarks>
  /// <returns>Device name.</returns>
  public override string ToString()
  {
    return Name;
  }

  #endregion

  private void OnLiveDeviceStatusChanged(object sender, ValueChangedEventArgs<Tuple<int, int, bool>> args)
  {
    DeviceStatusChanged?.Invoke(this, args);
  }

  private void OnLivePerformanceIndexChanged(object sender, ValueChangedEventArgs<uint> args)
  {
    // The live performance index is copied to the configured device only when it differs, before
    // listeners are told.
    if (CooperationDevice != null && CooperationDevice.PriorityIndex != args.NewValue)
    {
      CooperationDevice.PriorityIndex = args.NewValue;
    }

    PerformanceIndexChanged?.Invoke(this, args);
  }

  private void OnLiveDeviceNotificationOccurred(object sender, EventArgs args)
  {
    DeviceNotificationOccurred?.Invoke(this, EventArgs.Empty);
  }

  private void OnLiveIsAvailableChanged(object sender, EventArgs args)
  {
    IsAvailableChanged?.Invoke(this, EventArgs.Empty);
  }

  private void OnLiveDeviceNameChanged(object sender, ValueChangedEventArgs<string> args)
  {
    // The configured name follows the live rename only when it still matched the old live name, so
    // a name the user set is kept; a null configured name matches an empty old name.
    if (CooperationDevice != null
        && string.Compare(CooperationDevice.Name ?? string.Empty, args.OldValue, StringComparison.InvariantCulture) == 0)
    {
      CooperationDevice.Name = args.NewValue;
    }

    DeviceNameChanged?.Invoke(this, args);
  }

  private void OnLiveDeviceChanged(ValueChangedEventArgs<LiveDevice> e)
  {
    LiveDeviceChanged?.Invoke(this, e);
  }
}

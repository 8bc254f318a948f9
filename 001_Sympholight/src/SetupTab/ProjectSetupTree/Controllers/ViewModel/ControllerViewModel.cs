/*
 * Backs one controller node in the project's controller tree and exposes state flags and commands
 * for the managed device and its live connection. The constructor needs a non-null device and
 * tells the base class whether it has a live device. It then builds the file transfer view model
 * and the commands before activating. ActivateInternal and DeactivateInternal switch the file
 * transfer view model on and off, and deactivation also detaches the device configuration handler.
 * When that configuration changes, the handler recomputes Ip, and through it IsAssigned, and
 * updates the version numbers or the bootloader and test mode flags depending on which property
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Management;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using SympholightCore.ENet.Management;
using Sympholight.Common;
using Sympholight.Common.Commands;
using Sympholight.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
  /// <summary>
  /// Viewmodel of MainController
  /// </summary>
  public sealed partial class ControllerViewModel
    : NetworkDeviceViewModel
  {
    #region Private Members

    private bool _areENetFeaturesAvailable;
    /// <summary>
    /// DeactivateInternal unsubscribes OnDeviceConfigurationChanged from it and sets it to null;
    /// GetControllersIP reads addresses from it.
    /// </summary>
    private IDeviceConfiguration _deviceConfiguration;
    private bool _inBootloader;
    private bool _inTestMode;
    private string _ip;
    private bool _isCriticalUpdateAvailable;
    private bool _isFileUploadAvailable;
    private bool _isAssigned;
    private ILiveDevice _liveDevice;
    private readonly FileTransferViewModel _fileTransferViewModel;

    #endregion

    #region Construction

    /// <summary>
    /// device is dereferenced in the base call, so it must not be null; the last base argument is
    /// true only when the device has a live device.
    /// </summary>
    public ControllerViewModel(IManagedDevice device
      , ControllersInProjectTreeVm parenTreeViewModel
      , IDispatcherWrapper dispatcherWrapper = null
    ) : base(device, null, dispatcherWrapper, null != device.LiveDevice)
    {
      ParentViewModel = parenTreeViewModel;
      _fileTransferViewModel = new FileTransferViewModel(dispatcherWrapper);
      AddDeviceToShowCmd = new RelayCommand(AddDummyDeviceToShow);
    SelectDeviceInSelectionManagerCmd = new RelayCommand(OnSelectDeviceInSelectionManager);

      // Called last, after _fileTransferViewModel exists, because the ActivateInternal override
      // uses it.
      Activate();
    }

    #endregion



    #region Touch Commands

    #region AddDeviceToShowCmd

    public ICommand AddDeviceToShowCmd { get; }

    #endregion AddDeviceToShowCmd

    #region SelectDeviceInSelectionManagerCmd

    public ICommand SelectDeviceInSelectionManagerCmd { get; }

    #endregion SelectDeviceInSelectionManagerCmd

    #endregion Touch Commands



    #region Public Properties

    public bool AreENetFeaturesAvailable
    {
      get => _areENetFeaturesAvailable;

      private set =>
        SetPropertyAsync(ref _areENetFeaturesAvailable, value);
    }

    /// <summary>
    /// Recomputed on every read from the device type and raises no change notification of its own.
    /// </summary>
    public bool AreSymplTraceFeaturesAvailable
    {
      get => SymplTraceDeviceTypes.SymplTraceMasterDevices.
        Contains(ManagedDevice.DeviceType);
    }
    
    /// <summary>
    /// DeviceTypeName of the Controller
    /// </summary>
    public string ControllerTypeName
    {
      get { return DeviceType.DisplayName; }
    }

    public FileTransferViewModel FileTransferVm => _fileTransferViewModel;

    public bool InBootloader
    {
      get => _inBootloader;

      private set =>
        SetPropertyAsync(ref _inBootloader, value);
    }

    public bool InTestMode
    {
      get => _inTestMode;

      private set =>
        SetPropertyAsync(ref _inTestMode, value);
    }

    public string Ip
    {
      get { return _ip; }

      set
      {
        if (!Equals(_ip, value))
        {
          _ip = value;
          OnPropertyChanged();
          // Any non-blank text counts as assigned, so for an LCE device a serial number sets
          // IsAssigned just as an address does; null, empty or whitespace clears it.
          IsAssigned = String.IsNullOrWhiteSpace(_ip) ? false : true;
        }
      }
    }

    public bool IsAssigned
    {
      get { return _isAssigned; }

      set
      {
        if (_isAssigned != value)
        {
          _isAssigned = value;
          OnPropertyChanged();
        }
      }
    }
    
    public bool IsCriticalUpdateAvailable
    {
      get => _isCriticalUpdateAvailable;

      private set => SetPropertyAsync(ref _isCriticalUpdateAvailable, value);
    }

    public bool IsFileUploadAvailable
    {
      get { return _isFileUploadAvailable; }

      private set => SetPropertyAsync(ref _isFileUploadAvailable, value);
    }
    public bool IsFirmwareUpdateAvailable
    {
      get
      {
        // Only live devices implementing IManagedENetInterface can report an update; the critical
        // flag and current version from the out parameters are discarded here.
        if (ManagedDevice.LiveDevice is IManagedENetInterface managedENetInterface)
        {
          return managedENetInterface.IsFirmwareUpdateAvailable(
            out bool isCriticalUpdateAvailable
            , out IVersionNo currentVersionNo
          );
        }
        return false;
      }
    }

    public bool IsScanAvailable
    {
      get
      {
        // True only while online and when at least one bus interface is connected to a bus of the
        // DALI line type; the null-conditional chain skips interfaces without a connection or bus.
        if (IsOnline == true)
        {
          if (ManagedDevice?.SystemDevice != null)
          {
            foreach (IBusInterface busInterface in ManagedDevice.SystemDevice.BusInterfaces)
            {
              if (busInterface?.BusConnection?.Bus?.Type ==
                DaliLineBus.Type)
              {
                return true;
              }
            }
          }
        }
        return false;
      }
    }

    public bool IsSympl
    {
      get
      {
        ILiveDevice liveDevice = ManagedDevice.LiveDevice;

        // Without a live device the type cannot be known, so the answer is false.
        return liveDevice == null
               ? false
               : liveDevice.DeviceType == LiveDeviceType.ENet2Sympl;
      }
    }

    public bool IsLegacyEnet1Controller
    {
      get
      {
        ILiveDevice liveDevice = ManagedDevice.LiveDevice;

        return liveDevice == null
               ? false
               : liveDevice.DeviceType == LiveDeviceType.ENet1;
      }
    }

    #endregion

    #region Overrides

    protected override void ActivateInternal()
    {
      base.ActivateInternal();

      // Activate subordinate viewmodels for controller... 
      _fileTransferViewModel.Activate(
        ManagedDevice.LiveDevice as IManagedENetInterface);
    }

    protected override void DeactivateInternal()
    {
      base.DeactivateInternal();

      // Deactivate subordinate viewmodels for controller...
      _fileTransferViewModel.Deaktivate();

      // ...and the summary properties.
      if (_deviceConfiguration != null)
      {
        _deviceConfiguration.Changed -= OnDeviceConfigurationChanged;
        _deviceConfiguration = null;
      }
    }
    #endregion

    #region Command Action Methods

    private void AddDummyDeviceToShow(object obj)
    {
      // Pairs this device with its BusInterfaceType for the parent's unique-IP check; if that
      // check fails, no command is recorded and nothing changes.
      IList<Tuple<IManagedDevice, IBusInterfaceType>> knots =
        new List<Tuple<IManagedDevice, IBusInterfaceType>>
        {
            new Tuple<IManagedDevice, IBusInterfaceType>(
              ManagedDevice
              , BusInterfaceType
            )
        };

      if (ParentViewModel.CheckUniqueControllerIPs(knots))
      {
        ParentViewModel.UndoRedoManager.RecordCommand(
            new AddDummyControllerToShowCmd(
              new List<IManagedDevice>
              {
                  ManagedDevice
              }
              , ParentViewModel.SystemModel
            )
          );
      }
    }

    private void OnSelectDeviceInSelectionManager(object obj)
    {
      // Does nothing when there is no parent or no selection manager; the device is passed as a
      // single-item selection.
      ParentViewModel?.SelectionManager?.UpdateSelectionThreadSafe(
        new List<object> { ManagedDevice }
        , false
      );
    }

    private void OnDeviceConfigurationChanged(
      object sender
      , ValueEventArgs<PropertyDescriptorBase> e
    )
    {
      if (_deviceConfiguration != null)
      {
        // The IP is re-read on every configuration change, not only when an address property
        // changes.
        Ip = GetControllersIP();
      }

      // Version properties are recognised by descriptor type and the runlevel by identifier; the
      // two checks are independent of each other.
      if (e.Value is PropertyDescriptor<Torverex.Devices.ENet.Protocol.VersionNo>)
      {
        UpdateVersionNumbers();
      }

      if (e.Value.Identifier.Equals(
        ENet2DeviceConfigurationLegacy.RunlevelProperty.Identifier
      ))
      {
        UpdateControllerState();
      }
    }

    /// <summary>
    /// Determines the controllers IP address
    /// </summary>
    /// <returns>The IP address as string or an empty string</returns>
    private string GetControllersIP()
    {
      // Configuration types are checked in this order and the first match decides. An LCE device
      // reports its serial number instead of an address, and any other type yields the empty
      // string, which leaves IsAssigned false.
      if (_deviceConfiguration is ENet1DeviceConfiguration)
      {
        return _deviceConfiguration.GetPropertyValue<IPAddress>(
          ENet1DeviceConfiguration.IpAddressProperty).ToString();
      }
      if (_deviceConfiguration is ENet2DeviceConfigurationLegacy)
      {
        return _deviceConfiguration.GetPropertyValue<IPAddress>(
          ENet2DeviceConfigurationLegacy.IpAddressProperty).ToString();
      }
      if (_deviceConfiguration is ENet2DeviceConfigurationSympl)
      {
        return _deviceConfiguration.GetPropertyValue<IPAddress>(
          ENet2DeviceConfigurationSympl.IpAddressProperty).ToString();
      }
      if (_deviceConfiguration is ENet2DeviceConfigurationSympholight)
      {
        return _deviceConfiguration.GetPropertyValue<IPAddress>(
          ENet2DeviceConfigurationSympholight.IpAddressProperty).ToString();
      }
      if (_deviceConfiguration is SymplTraceControllerDeviceConfiguration)
      {
        return _deviceConfiguration.GetPropertyValue<IPAddress>(
          SymplTraceControllerDeviceConfiguration.ReachableAddressProperty).ToString();
      }
      if (_deviceConfiguration is LceDeviceConfiguration)
      {
        return _deviceConfiguration.GetPropertyValue<string>(
          LceDeviceConfiguration.SerialNoProperty);
      }

      return string.Empty;
    }

    /// <summary>
    /// Evaluates the configuration of the device and update controllerstate.
    /// The state is needed when the controller is in bootloader
    /// or in testmode
    /// </summary>
    private void UpdateControllerState()
    {
      // Returns without touching the flags when there is no live device or when it is a TiUsb
      // device.
      if (ManagedDevice == null ||
        ManagedDevice.LiveDevice == null ||
        ManagedDevice.LiveDevice.DeviceType ==
          LiveDeviceType.TiUsb)
      {
        return;
      }
      // Stays Unknown, which clears both flags below, when neither the legacy nor the Sympl
      // configuration supplies a runlevel.
      ENetRunlevel runlevel = ENetRunlevel.Unknown;

      LiveENet2InterfaceLegacy liveENet2InterfaceLegacy =
        ManagedDevice.LiveDevice as LiveENet2InterfaceLegacy;

      if (liveENet2InterfaceLegacy?.DeviceConfiguration != null)
      {
        // The device-specific runlevel enum is converted to ENetRunlevel by its numeric value.
        runlevel = (ENetRunlevel)liveENet2InterfaceLegacy.DeviceConfiguration.
            GetPropertyValue<ENetDeviceInfoButlerXtRunlevel>(
            ENet2DeviceConfigurationLegacy.RunlevelProperty);
      }

      // The Sympl configuration is consulted only when the live device is not a legacy ENet2
      // interface.
      if (liveENet2InterfaceLegacy == null)
      {

        LiveENet2InterfaceSympl liveENet2InterfaceSympl =
          ManagedDevice.LiveDevice as LiveENet2InterfaceSympl;

        if (liveENet2InterfaceSympl?.DeviceConfiguration != null)
        {
          runlevel = (ENetRunlevel)liveENet2InterfaceSympl.DeviceConfiguration.
            GetPropertyValue<ECubeRunlevel>(
            ENet2DeviceConfigurationSympl.RunlevelProperty);
        }
      }

      // Bootloader and test mode both come from one runlevel value, so at most one of the two
      // flags is true.
      if (runlevel == ENetRunlevel.Bootloader)
      {
        InBootloader = true;
      }
      else
      {
        InBootloader = false;
      }

      InTestMode = runlevel == ENetRunlevel.Testmode;
    }

    #endregion Command Action Methods
  }
}

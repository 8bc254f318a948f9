/*
 * Binds a design-time block to a target device chosen by GUID and tracks that device's functional
 * interface of type T, forwarding changes to virtual hooks that subclasses override. Construction
 * finds the device among the devices manager's entries by SystemDevice.ID and subscribes to the
 * repository's added and removed events; the Device setter moves the LiveDeviceChanged
 * subscription and calls TargetChanged. The tracked interface is set by repository events or
 * ReplaceDeviceInterface, and a connection-based live interface gets IsConnectedChanged attached,
 * so connects and disconnects reach InterfaceConnected and InterfaceDisconnected. OnDestroy
 * detaches these handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Model;
using EventArgs = Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<Torverex.Devices.Contracts.Internal.DeviceManagement.ILiveDevice>;

namespace SympholightCore.Workflow.Model.Internal;

/// <summary>
/// base design time class for block with a target property (e.g. Value, Struct, Location Determination)
/// </summary>
/// <typeparam name="T">IFunctionalInterface type</typeparam>
[ExcludeFromCodeCoverage]
internal abstract class TargetBasedDesignTimeBlock<T> : TargetBasedDesignTimeBlock where T : IFunctionalInterface
{
    protected readonly IFunctionalInterfaceRepository<T> FunctionalInterfaceRepository;
    protected readonly FunctionalInterfaceProvider Provider;
    private readonly IDevicesManager _devicesManager;
    /// <summary>
    /// Stored untyped but only ever assigned a T or null, so the cast in DeviceInterface holds;
    /// null until a matching interface is added or replaced.
    /// </summary>
    private IFunctionalInterface _deviceInterface;
    private IManagedDevice _device;

    protected T DeviceInterface => (T)_deviceInterface;

    protected TargetBasedDesignTimeBlock(
        //Parameters of the DesignTimeBlock c'tor
        IDesignTimeWorkflowModel owner,
        IBlockType type,
        string targetId,
        double offsetX,
        double offsetY,
        Guid id,
        Guid workflowId,
        WorkflowScheduleModes workflowScheduleMode,
        Guid workflowSchedule,

        //Parameters of the FunctionalInterface in the DesignTimeBlock
        IDevicesManager devicesManager,
        FunctionalInterfaceProvider provider,
        IFunctionalInterfaceRepository<T> functionalInterfaceRepository)
        : base(owner, type, targetId, offsetX, offsetY, id, workflowId, workflowScheduleMode,
            workflowSchedule, 80.0)
    {
        // Each dependency is checked before any subscription, so a failed check leaves no
        // repository handlers attached.
        if (devicesManager == null)
        {
            throw new ArgumentNullException(nameof(devicesManager));
        }

        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        if (functionalInterfaceRepository == null)
        {
            throw new ArgumentNullException(nameof(functionalInterfaceRepository));
        }

        this._devicesManager = devicesManager;
        this.Provider = provider;
        FunctionalInterfaceRepository = functionalInterfaceRepository;
        // Repository handlers stay attached until OnDestroy removes them.
        FunctionalInterfaceRepository.InterfaceAdded += FunctionalInterfaceRepositoryOnInterfaceAdded;
        FunctionalInterfaceRepository.InterfaceRemoved += FunctionalInterfaceRepositoryOnInterfaceRemoved;

        //load the GAT interfaces
        var allInterfaces = devicesManager.GetInterfaces();

        // targetId must parse as a GUID here, since null or malformed text throws from the Guid
        // constructor; no match leaves Device null. Setting Device calls the virtual TargetChanged
        // before any derived constructor body has run.
        Device = CheckTarget(new Guid(targetId), new List<IManagedDevice>(allInterfaces));
    }

    protected TargetBasedDesignTimeBlock(
        //Parameters of the DesignTimeBlock c'tor
        IDesignTimeWorkflowModel owner,
        IBlockType type,
        string targetId,
        string updateMethodName,
        double offsetX, 
        double offsetY, 
        Guid id, 
        Guid workflowId,
        WorkflowScheduleModes workflowScheduleMode,
        Guid workflowSchedule,

        //Parameters of the FunctionalInterface in the DesignTimeBlock
        IDevicesManager devicesManager,
        FunctionalInterfaceProvider provider,
        IFunctionalInterfaceRepository<T> functionalInterfaceRepository)
        : base(owner, type, targetId, updateMethodName, offsetX, offsetY, id, workflowId, 
            workflowScheduleMode, workflowSchedule, 80.0)
    {
        if (devicesManager == null)
        {
            throw new ArgumentNullException(nameof(devicesManager));
        }

        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }
            
        if (functionalInterfaceRepository == null)
        {
            throw new ArgumentNullException(nameof(functionalInterfaceRepository));
        }
            
        this._devicesManager = devicesManager;
        this.Provider = provider;

        FunctionalInterfaceRepository = functionalInterfaceRepository;
        FunctionalInterfaceRepository.InterfaceAdded += FunctionalInterfaceRepositoryOnInterfaceAdded;
        FunctionalInterfaceRepository.InterfaceRemoved += FunctionalInterfaceRepositoryOnInterfaceRemoved;

        //load the GAT interfaces
        var allInterfaces = devicesManager.GetInterfaces();
        // A null or empty targetId skips the lookup but still passes through the setter, so
        // TargetChanged(null, null) is called.
        Device = string.IsNullOrEmpty(targetId) ? null  : CheckTarget(new Guid(targetId), new List<IManagedDevice>(allInterfaces));
    }

    /// <summary>
    /// Detaches the connection, repository and live-device handlers; the fields keep their
    /// references.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_deviceInterface?.LiveInterface is IConnectionBasedLiveInterface liveInterface)
        {
            liveInterface.IsConnectedChanged -= OnIsConnectedChanged;
        }

        FunctionalInterfaceRepository.InterfaceAdded -= FunctionalInterfaceRepositoryOnInterfaceAdded;
        FunctionalInterfaceRepository.InterfaceRemoved -= FunctionalInterfaceRepositoryOnInterfaceRemoved;
        if (_device != null)
        {
            _device.LiveDeviceChanged -= DeviceOnLiveDeviceChanged;
        }
    }

    /// <summary>
    /// Order matters: the old interface's connection handler is detached before the swap,
    /// InterfaceRemoved(old, new) sees both, and only then is the new one attached, so the old
    /// interface stops reporting before the new one starts. InterfaceAdded is not called, and
    /// newInterface may be null.
    /// </summary>
    protected void ReplaceDeviceInterface(T newInterface)
    {
        if (_deviceInterface?.LiveInterface is IConnectionBasedLiveInterface liveInterface)
        {
            liveInterface.IsConnectedChanged -= OnIsConnectedChanged;
        }

        var oldInterface = DeviceInterface;
        _deviceInterface = newInterface;
        InterfaceRemoved(oldInterface, newInterface);

        if (_deviceInterface?.LiveInterface is IConnectionBasedLiveInterface connectionBasedLiveInterface)
        {
            connectionBasedLiveInterface.IsConnectedChanged += OnIsConnectedChanged;
        }
    }

    protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
    {
        base.OnTargetIdChanged(oldTargetId, newTargetId);

        // A null or empty target, or a missing manager, clears Device; otherwise a malformed ID
        // throws from the Guid constructor. The tracked interface is left as it was.
        if (!string.IsNullOrEmpty(newTargetId) && _devicesManager != null)
        {
            var allInterfaces = _devicesManager.GetInterfaces();
            var newGuid = new Guid(newTargetId);

            Device = CheckTarget(newGuid, new List<IManagedDevice>(allInterfaces));
        }
        else
        {
            Device = null;
        }
    }

    /// <summary>
    /// provides the device associated with the block
    /// </summary>
    public IManagedDevice Device
    {
        get { return _device; }
        // No equality check: assigning the current device again still re-subscribes and calls
        // TargetChanged. Unsubscribing first keeps a device from holding two handlers.
        private set
        {
            var oldDevice = _device;
            if (_device != null)
            {
                _device.LiveDeviceChanged -= DeviceOnLiveDeviceChanged;
            }

            _device = value;

            if (_device != null)
            {
                _device.LiveDeviceChanged += DeviceOnLiveDeviceChanged;
            }

            TargetChanged(oldDevice, _device);
        }
    }

    /// <summary>
    /// When overwritten, this function will be called when the target device has been (de-)selected.
    /// </summary>
    /// <param name="oldDevice"></param>
    /// <param name="device">The new device.</param>
    protected virtual void TargetChanged(IManagedDevice oldDevice, IManagedDevice device)
    {
        //default behavior - do nothing
    }

    /// <summary>
    /// When overwritten, this function will be called when the assigned device's communication status changes.
    /// </summary>
    /// <param name="oldDevice"></param>
    /// <param name="newDevice"></param>
    protected virtual void LiveDeviceChanged(ILiveDevice oldDevice, ILiveDevice newDevice)
    {
        //default behavior - do nothing
    }

    /// <summary>
    /// Unwraps the live-device event arguments into the LiveDeviceChanged hook.
    /// </summary>
    private void DeviceOnLiveDeviceChanged(object sender, EventArgs args)
    {
        LiveDeviceChanged(args.OldValue, args.NewValue);
    }

    private void FunctionalInterfaceRepositoryOnInterfaceAdded(object sender, ValueEventArgs<T> e)
    {
        // Matches when the new interface's Device equals the selected device's SystemDevice; with
        // no Device selected the left side is null, so an interface whose Device is null also
        // matches.
        if (Device?.SystemDevice == e.Value.Device)
        {
            _deviceInterface = e.Value;

            // InterfaceAdded is called only for connection-based live interfaces; any other kind
            // is stored without a hook call.
            if (_deviceInterface.LiveInterface is IConnectionBasedLiveInterface liveInterface)
            {
                liveInterface.IsConnectedChanged += OnIsConnectedChanged;
                InterfaceAdded(DeviceInterface);
            }
        }
    }

    protected virtual void InterfaceAdded(T @interface)
    {
        //default behavior - do nothing
    }

    protected virtual void InterfaceRemoved(T @interface, T newInterface)
    {
        //default behavior - do nothing
    }
    protected virtual void InterfaceRemoved(T @interface)
    {
        //default behavior - do nothing
    }

    protected virtual void InterfaceConnected(T @interface)
    {
        //default behavior - do nothing
    }
    protected virtual void InterfaceDisconnected(T @interface)
    {
        //default behavior - do nothing
    }

    private void FunctionalInterfaceRepositoryOnInterfaceRemoved(object sender, ValueEventArgs<T> e)
    {
        // Compares by identity, so only the exact tracked instance clears it; this path calls the
        // one-argument InterfaceRemoved, unlike ReplaceDeviceInterface.
        if (ReferenceEquals(e.Value, _deviceInterface))
        {
            if ( _deviceInterface?.LiveInterface is IConnectionBasedLiveInterface liveInterface)
            {
                liveInterface.IsConnectedChanged -= OnIsConnectedChanged;
            }

            _deviceInterface = null;
            InterfaceRemoved( e.Value);
        }
    }

    /// <summary>
    /// Passes the currently tracked interface, not the sender, to the hook.
    /// </summary>
    private void OnIsConnectedChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        if (e.NewValue) { InterfaceConnected(DeviceInterface); }
        else { InterfaceDisconnected(DeviceInterface); }
    }

    /// <summary>
    /// Linear scan returning the first device whose SystemDevice.ID equals deviceId, skipping
    /// entries without a SystemDevice; with IDs A, B, C and deviceId B it returns the second entry,
    /// and with no match it returns null.
    /// </summary>
    private static IManagedDevice CheckTarget(Guid deviceId, IReadOnlyList<IManagedDevice> devices)
    {
        IManagedDevice device = null;

        for (int index = 0; index < devices.Count; index++)
        {
            var managed = devices[index];
            if ((managed.SystemDevice != null) && (managed.SystemDevice.ID == deviceId))
            {
                device = managed;
                break;
            }
        }

        return device;
    }
} 

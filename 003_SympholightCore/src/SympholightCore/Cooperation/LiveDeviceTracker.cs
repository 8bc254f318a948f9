/*
 * Mirrors the ENet manager's list of online devices into the devices manager, the instances
 * manager and, in new engine mode, the distributed lighting system. Start first registers every
 * device already online and then subscribes to found and lost events; Stop unsubscribes. Each
 * device is routed by its runtime type, and only the first matching type in a fixed order is used.
 * Devices of Sympholight type are also reported to the instances manager.
 */
using System;

using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;

using SympholightCore.ENet.Management;

namespace SympholightCore.Cooperation
{
    /// <summary>
    /// Driven only by ENetManager DeviceFound and DeviceLost events plus the startup scan. The
    /// _active flag gates all of them.
    /// </summary>
    internal sealed class LiveDeviceTracker : IENetManagerObserver
    {
        private readonly IDevicesManager _devicesManager;
        private readonly InstancesManager _instanceManager;
        private readonly ENetManager _enetManager;

        // only used in new engine mode!
        private readonly IDistributedLightingSystem _distributedLightingSystem;

        /// <summary>
        /// Set only after the initial scan and wiring, and cleared on Stop. Handlers check it, so
        /// events delivered after Stop are ignored.
        /// </summary>
        private bool _active;

        /// <summary>
        /// The configuration is read only here, so switching engine mode needs a new tracker.
        /// </summary>
        public LiveDeviceTracker(ENetManager enetManager, IDevicesManager devicesManager, InstancesManager instanceManager, ISympholightConfigurationInternal configuration)
        {
            _enetManager = enetManager;
            _devicesManager = devicesManager;
            _instanceManager = instanceManager;

            // In new engine mode a missing IDistributedLightingSystem fails construction.
            // Otherwise the field stays null and every render engine call is skipped through ?.
            if (configuration.UsesNewEngine)
            {
                _distributedLightingSystem = IoC.Get<IDistributedLightingSystem>();
                if (_distributedLightingSystem == null) { throw new NullReferenceException(); }
            }
        }

        #region Startup and Shutdown

        public void Start()
        {
            if (!_active)
            {
                // Devices already online are registered before the event handlers are attached.
                UpdateListOfInstances();

                WireEvents();
                _active = true;
            }
        }

        public void Stop()
        {
            if (_active)
            {
                UnwireEvents();
                _active = false;
            }
        }

        private void WireEvents()
        {
            _enetManager.DeviceFound += HandleDeviceFound;
            _enetManager.DeviceLost += HandleDeviceLost;
        }

        private void UnwireEvents()
        {
            _enetManager.DeviceFound -= HandleDeviceFound;
            _enetManager.DeviceLost -= HandleDeviceLost;
        }

        #endregion

        #region Registering Live Devices

        /// <summary>
        /// Registers each online device from a snapshot array of the ENet manager.
        /// </summary>
        private void UpdateListOfInstances()
        {
            var devices = _enetManager.GetDeviceArray();
            foreach (var device in devices)
            {
                if (device.IsOnline)
                {
                    var legacyDevice = device as LiveENet1Interface;
                    var legacySyphonDevice = device as LiveENet2InterfaceLegacy;
                    var renderEngine = device as LiveENet2InterfaceSympl;
                    var sympholight = device as LiveENet2InterfaceSympholight;
                    var liveRenderEngine = device as LiveENet2InterfaceRenderEngine;
                    // The hardware type is passed only for Sympl devices; every other type maps
                    // with 0.
                    var systemDeviceType = ENetDeviceTypeMappings.FindSystemDeviceType(device.ENetDeviceType, (renderEngine == null) ? 0 : renderEngine.HardwareType);

                    // The type tests are ordered, and only the first match is registered, either
                    // with the devices manager or, for render engines, with the distributed
                    // lighting system.
                    if (legacyDevice != null)
                        _devicesManager.AddLiveDevice(legacyDevice, systemDeviceType);
                    else if (legacySyphonDevice != null)
                        _devicesManager.AddLiveDevice(legacySyphonDevice, systemDeviceType);
                    else if (renderEngine != null)
                        _devicesManager.AddLiveDevice(renderEngine, systemDeviceType);
                    else if (liveRenderEngine != null)
                        _distributedLightingSystem?.AddLiveRenderEngine(liveRenderEngine);

                    // The second condition runs independently of the chain above. A
                    // Sympholight-type device is announced to the instances manager, and the found
                    // flag is set only when the devices manager is the concrete DevicesManager.
                    if (device.ENetDeviceType == ENetDeviceType.Sympholight && sympholight != null)
                    {
                        _instanceManager.LiveDeviceAdded(sympholight);
                        (_devicesManager as DevicesManager)?.SetSympholightInstanceFound(sympholight, true);
                    }
                }
            }
        }

        /// <summary>
        /// Same routing as the startup scan, but without the IsOnline check, since the event itself
        /// signals presence.
        /// </summary>
        private void HandleDeviceFound(object sender, ENetDeviceEventArgs eventArgs)
        {
            if (_active)
            {
                var device = eventArgs.Device;
                // A null device is ignored.
                if (device != null)
                {
                    var legacyDevice = device as LiveENet1Interface;
                    var legacySyphonDevice = device as LiveENet2InterfaceLegacy;
                    var renderEngine = device as LiveENet2InterfaceSympl;
                    var sympholight = device as LiveENet2InterfaceSympholight;
                    var systemDeviceType = ENetDeviceTypeMappings.FindSystemDeviceType(device.ENetDeviceType, (renderEngine == null) ? 0 : renderEngine.HardwareType);
                    // As in the startup scan, a render engine found here is passed to the
                    // distributed lighting system. Outside new engine mode that system is null and
                    // the engine is dropped.
                    var liveRenderEngine = device as LiveENet2InterfaceRenderEngine;

                    if (legacyDevice != null)
                        _devicesManager.AddLiveDevice(legacyDevice, systemDeviceType);
                    else if (legacySyphonDevice != null)
                        _devicesManager.AddLiveDevice(legacySyphonDevice, systemDeviceType);
                    else if (renderEngine != null)
                        _devicesManager.AddLiveDevice(renderEngine, systemDeviceType);
                    else if (liveRenderEngine != null)
                        _distributedLightingSystem?.AddLiveRenderEngine(liveRenderEngine);

                    // Matches the scan, so an instance found by either path is added the same way.
                    if (device.ENetDeviceType == ENetDeviceType.Sympholight && sympholight != null)
                    {
                        _instanceManager.LiveDeviceAdded(sympholight);
                        (_devicesManager as DevicesManager)?.SetSympholightInstanceFound(sympholight, true);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes HandleDeviceFound using the same type order, and clears the instance-found flag.
        /// </summary>
        private void HandleDeviceLost(object sender, ENetDeviceEventArgs eventArgs)
        {
            if (_active)
            {
                // Each cast yields null when the device is not of that type, so exactly the
                // removal matching its registration runs.
                var oldNetDevice = (object)eventArgs.Device as LiveENet1Interface;
                var oldNetDevice2 = (object)eventArgs.Device as LiveENet2InterfaceLegacy;
                var oldNetDevice3 = (object)eventArgs.Device as LiveENet2InterfaceSympl;
                var sympholight = (object)eventArgs.Device as LiveENet2InterfaceSympholight;
                var liveRenderEngine = (object)eventArgs.Device as LiveENet2InterfaceRenderEngine;

                if (oldNetDevice != null)
                    _devicesManager.RemoveLiveDevice(oldNetDevice);
                else if (oldNetDevice2 != null)
                    _devicesManager.RemoveLiveDevice(oldNetDevice2);
                else if (oldNetDevice3 != null)
                    _devicesManager.RemoveLiveDevice(oldNetDevice3);
                else if (liveRenderEngine != null)
                    _distributedLightingSystem?.RemoveLiveRenderEngine(liveRenderEngine);

                // Both the device type and the Sympholight interface cast must match, the same
                // condition used when the instance was added.
                if (eventArgs.Device.ENetDeviceType == ENetDeviceType.Sympholight && sympholight != null)
                {
                    _instanceManager.LiveDeviceRemoved(sympholight);
                    (_devicesManager as DevicesManager)?.SetSympholightInstanceFound(sympholight, false);
                }
            }
        }

        #endregion
    }
}

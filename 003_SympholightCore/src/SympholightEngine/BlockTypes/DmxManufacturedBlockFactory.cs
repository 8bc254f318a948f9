/*
 * Keeps a list of system devices of chosen types and mirrors it into the workflow model as target
 * instances, so the designer can place one block per device. Devices are loaded once in the
 * constructor and then kept current from device-manager, system-model and attribute-copy events,
 * with later changes to the device list run through the synchronization target. Derived factories
 * choose which devices qualify, how a device becomes a target and how a block is built, while
 * CreateBlockCore wraps block creation and AddDevice pushes hardware IDs into existing blocks once
 * a device reports one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model;

namespace SympholightEngine.BlockTypes
{
    internal abstract class DmxManufacturedBlockFactory : DesignTimeBlockFactory
    {
        #region data
        private readonly IDesignTimeWorkflowModel workflowModel;
        private readonly ISynchronizationTarget synchronizationTarget;
        /// <summary>
        /// The tracked devices; each has a target instance registered under ManufacturedType, and
        /// the two are added and removed together.
        /// </summary>
        private readonly List<ISystemDevice> devices = new List<ISystemDevice>();
        /// <summary>
        /// A private copy of the types passed in; a device is tracked only if its type equals one
        /// of them.
        /// </summary>
        private readonly List<SystemDeviceType> deviceTypes;
        private readonly ReadOnlyCollection<ISystemDevice> devicesX;
        private readonly ReadOnlyCollection<SystemDeviceType> deviceTypesX;
        private readonly SystemModel systemModel;
        private readonly DevicesManager devicesManager;
        #endregion

        #region con/de-structors
        /// <summary>
        /// The initial load calls ShouldBeInHierarchy and DeviceToTargetInstance, which are
        /// virtual, before any derived constructor body runs, so overrides must not depend on
        /// derived instance fields. It runs directly on the calling thread, not through the
        /// synchronization target.
        /// </summary>
        protected DmxManufacturedBlockFactory(IBlockType manufacturedType, DevicesManager devicesManager, SympholightEngineLoadedScriptContainer loadedScripts, IEnumerable<SystemDeviceType> deviceTypes, IDesignTimeWorkflowModel workflowModel, ISynchronizationTarget synchronizationTarget, HierarchyElement visualHierarchyTemplate)
            : base(manufacturedType, visualHierarchyTemplate)
        {
            if (workflowModel == null)
                throw new ArgumentNullException("workflowModel");

            if (synchronizationTarget == null)
                throw new ArgumentNullException("synchronizationTarget");

            // The read-only views wrap the live lists, so callers see later additions and
            // removals.
            devicesX = devices.AsReadOnly();
            this.deviceTypes = new List<SystemDeviceType>(deviceTypes);
            deviceTypesX = this.deviceTypes.AsReadOnly();
            systemModel = loadedScripts.Model;
            this.devicesManager = devicesManager;

            // Everything AddDevice reads, namely the type list, the devices manager and the
            // workflow model, is set before the initial load below.
            this.workflowModel = workflowModel;
            this.synchronizationTarget = synchronizationTarget;

            // try getting the current devices
            AddDevices(new List<IManagedDevice>(DevicesManager.GetInterfaces()));
            // Get notified about device changes
            DevicesManager.EndpointDevicesChanged += DevicesManager_DevicesChanged;
            // Both device-manager lists feed the same handler, which reacts only to additions and
            // replacements.
            DevicesManager.InterfacesChanged += DevicesManager_DevicesChanged;
            // Get notified about device type name changes
            loadedScripts.DeviceTypeNameChanged += SystemModel_DeviceTypeNameChanged;

            // Get notified about attribute changes
            loadedScripts.DevicesChanged += SystemModel_DevicesChanged;

            // Get notified about attribute copies
            loadedScripts.BusInterfaceAttributeCopied += BusInterface_AttributeCopied;
        }

        public override bool CreatesInstanceBasedBlocks { get { return true; } }
        #endregion

        #region properties
        /// <summary>
        /// A collection of devices that the block factory is aware of.
        /// This collection is read-only.
        /// </summary>
        public ReadOnlyCollection<ISystemDevice> Devices { get { return devicesX; } }

        /// <summary>
        /// A collection of device types that the block factory is aware of.
        /// This collection is read-only.
        /// </summary>
        public ReadOnlyCollection<SystemDeviceType> DeviceTypes { get { return deviceTypesX; } }

        /// <summary>
        /// The system model for this block factory.
        /// </summary>
        protected SystemModel SystemModel { get { return systemModel; } }

        /// <summary>
        /// The device manager for this block factory.
        /// </summary>
        protected DevicesManager DevicesManager { get { return devicesManager; } }
        #endregion

        #region methods
        /// <summary>
        /// Creates the block for the given target.
        /// </summary>
        protected abstract IDesignTimeBlock CreateInstanceBlock(IDesignTimeWorkflowModel workflowModel, string targetId, double x, double y, Guid guid, Guid contextGuid, WorkflowScheduleModes workflowMode, Guid scheduleGuid);

        /// <summary>
        /// Finds a bus interface that belongs to a device with the indicated id. Returns <c>null</c>
        /// if no device with the given ID could be found.
        /// </summary>
        /// <param name="ID">The device ID.</param>
        /// <param name="busInterfaceType">The preferred interface type of interface.</param>
        public BusInterface FindInterface(string ID, BusInterfaceType busInterfaceType)
        {
            BusInterface iface = null;

            ISystemDevice device = null;
            // Linear search over tracked devices only, matching the ID's string form exactly; an
            // untracked or unknown ID gives null.
            for (int i = 0; i < Devices.Count; i++)
            {
                ISystemDevice candidateDevice = Devices[i];
                if (candidateDevice.ID.ToString() == ID)
                {
                    device = candidateDevice;
                    break;
                }
            }

            if (device != null)
                iface = device.FindSoleInterface(busInterfaceType);

            return iface;
        }
        public ReadOnlyCollection<BusInterface> FindInterfaces(string ID, BusInterfaceType busInterfaceType)
        {
            // Null, not an empty collection, when the ID is not tracked.
            ReadOnlyCollection<BusInterface> ifaces = null;

            ISystemDevice device = GetDevice(ID);
            if (device != null)
                ifaces = device.GetInterfaces(busInterfaceType);

            return ifaces;
        }

        /// <summary>
        /// Gets a string identifier of the target device.
        /// </summary>
        /// <param name="targetId">The target ID.</param>
        /// <returns>The ID</returns>
        protected internal string GetHardwareId(string targetId)
        {
            // Null when the ID is not tracked, the devices manager has no managed device for it,
            // or it has no live device.
            return GetManagedDevice(targetId)?.LiveDevice?.GetIdentifierString();
        }

        /// <summary>
        /// Gets the system device with the given ID.
        /// </summary>
        /// <param name="ID">The device ID.</param>
        protected ISystemDevice GetDevice(string ID)
        {
            // Searches only the devices this factory tracks, not the whole system model, so a
            // device filtered out by type or by ShouldBeInHierarchy is not found.
            ISystemDevice device = null;
            for (int i = 0; i < Devices.Count; i++)
            {
                ISystemDevice candidateDevice = Devices[i];
                if (candidateDevice.ID.ToString() == ID)
                {
                    device = candidateDevice;
                    break;
                }
            }

            return device;
        }

        /// <summary>
        /// Gets the managed device for a system device.
        /// </summary>
        /// <param name="device">The system device.</param>
        protected IManagedDevice GetManagedDevice(ISystemDevice device)
        {
            return DevicesManager.GetManagedDevice(device);
        }

        /// <summary>
        /// Converts a device to a target instance.
        /// </summary>
        /// <param name="device">The device to convert.</param>
        /// <returns>A target instance</returns>
        protected virtual TargetInstance DeviceToTargetInstance(IManagedDevice device)
        {
            string hardwareId = null;
            if (device.LiveDevice != null)
                hardwareId = device.LiveDevice.GetIdentifierString();

            ISystemDevice systemDevice = device.SystemDevice;
            // Each target gets its own copy of the hierarchy template, named after the device or,
            // when the device has no name, after the block type.
            HierarchyElement deviceHierarchy = new HierarchyElement(VisualHierarchy);
            string deviceName = systemDevice.Name ?? ManufacturedType.DisplayName;
            deviceHierarchy.DisplayName = deviceName;
            TargetInstance newInstance = new TargetInstance(
                systemDevice.ID.ToString(),
                hardwareId,
                deviceName,
                systemDevice.Type.DisplayName,
                ManufacturedType,
                deviceHierarchy,
                device.SystemDeviceID
             );

            return newInstance;
        }

        /// <summary>
        /// Returns a value indicating whether the specified device should be in the visual hierarchy.
        /// </summary>
        /// <param name="device">The device to test.</param>
        /// <returns>
        /// 	<c>true</c> if the device should be in the visual hierarchy; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ShouldBeInHierarchy(ISystemDevice device)
        {
            // By default every device of a listed type qualifies.
            return true;
        }

        /// <summary>
        /// Used to respond to changes in attributes that the target instances list knows about.
        /// </summary>
        /// <param name="e">An interface that provides more information about the particulars of the attribute.</param>
        protected virtual void ProcessAttributeChange(AttributeAccessorBase e)
        {
        }
        #endregion

        #region private helper methods
        protected void AddDevice(SystemDevice device)
        {
            // The managed device is looked up when the queued action runs, and the overload taking
            // IManagedDevice does the work.
            synchronizationTarget.ExecuteSynchronized(() => AddDevice(GetManagedDevice(device)));
        }

        protected void RemoveDevice(SystemDevice device)
        {
            // The cast selects the private ISystemDevice overload; without it the call would
            // resolve to this method again.
            synchronizationTarget.ExecuteSynchronized(() => RemoveDevice((ISystemDevice)device));
        }

        internal IManagedDevice GetManagedDevice(string ID)
        {
            IManagedDevice device = null;
            ISystemDevice systemDevice = GetDevice(ID);
            if (systemDevice != null)
                device = DevicesManager.GetManagedDevice(systemDevice);

            return device;
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string targetId, double x, double y, Guid guid, Guid contextGuid, WorkflowScheduleModes workflowMode, Guid scheduleGuid)
        {
            // allow derived classes to determine the block type and construct the appropriate block
            IDesignTimeBlock block = CreateInstanceBlock(workflowModel, targetId, x, y, guid, contextGuid, workflowMode, scheduleGuid);

            Guid deviceId;
            // update block display name
            if (block != null && Guid.TryParse(targetId, out deviceId))
            {
                // The name comes from the device's type, looked up in the system model rather than
                // the tracked list; a target ID that is not a GUID, or an unknown device, leaves
                // the name the derived block set.
                ISystemDevice device = SystemModel.GetDevice(deviceId);
                if (device != null)
                    block.DisplayName = device.Type.DisplayName;
            }

            return block;
        }
        #endregion

        #region system model event handlers
        private void DevicesManager_DevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            // Removals from the devices manager are not handled here; tracked devices are dropped
            // by the system-model handler or by derived attribute handling.
            switch (e.Action)
            {
                case ListAction.Add:
                    synchronizationTarget.ExecuteSynchronized(() => AddDevices(e.NewItems));
                    break;
                case ListAction.Replace:
                    synchronizationTarget.ExecuteSynchronized(() =>
                    {
                        // Old items stay tracked; re-adding an already tracked device registers
                        // nothing new but still pushes its current hardware ID to its existing
                        // blocks.
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            IManagedDevice device = e.NewItems[i];
                            if (device.IsShowElement)
                                AddDevice(device);
                        }
                    });
                    break;
                default:
                    break;
            }
        }

        private void SystemModel_DeviceTypeNameChanged(object sender, DeviceTypeNameChangedEventArgs e)
        {
            List<TargetInstance> instances;

            // Runs directly rather than through the synchronization target. Only the first target
            // whose Id equals the event's id and whose name differs is renamed, in both its
            // display name and its tree label.
            if (workflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out instances))
            {
                for (int i = 0; i < instances.Count; i++)
                {
                    TargetInstance instance = instances[i];
                    if (e.Id.ToString() == instance.Id && instance.DisplayName != e.Name)
                    {
                        instance.DisplayName = e.Name;
                        SetDisplayName(instance, instance.DisplayName);
                        break;
                    }
                }
            }
        }

        private void SystemModel_DevicesChanged(object sender, ListChangedEventArgs<ISystemDevice> e)
        {
            switch (e.Action)
            {
                case ListAction.Add:
                    synchronizationTarget.ExecuteSynchronized(() => AddDevices(e.NewItems));
                    break;
                case ListAction.Remove:
                    synchronizationTarget.ExecuteSynchronized(() => RemoveDevices(e.OldItems));
                    break;
                // Old items are removed first, so a device in both lists ends up tracked with a
                // fresh target instance; OldItems may be null here.
                case ListAction.Replace:
                    // Replace in the system model removes the old items and then adds the new ones.
                    synchronizationTarget.ExecuteSynchronized(() => { if (e.OldItems != null) RemoveDevices(e.OldItems); AddDevices(e.NewItems); });
                    break;
                case ListAction.Clear:
                    synchronizationTarget.ExecuteSynchronized(() => ClearDevices());
                    break;
                default:
                    break;
            }
        }

        private void BusInterface_AttributeCopied(object sender, AttributeCopiedEventArgs e)
        {
            // Every copied attribute is passed on, and the derived factory decides which ones
            // matter.
            ProcessAttributeChange(e.Attribute);
        }
        #endregion

        #region helper methods
        private void AddDevices(IList<IManagedDevice> devices)
        {
            for (int i = 0; i < devices.Count; i++)
            {
                IManagedDevice device = devices[i];
                // Devices not marked IsShowElement are skipped here, while the system-device
                // overload below does not check this flag.
                if (device.IsShowElement)
                    AddDevice(device);
            }
        }

        private void AddDevice(IManagedDevice device)
        {
            for (int i = 0; i < deviceTypes.Count; i++)
            {
                // A device is registered at most once, and only if its type equals a listed type
                // and ShouldBeInHierarchy accepts it; the loop stops at the first matching type
                // whether or not the device was added.
                if (deviceTypes[i] == device?.SystemDevice?.Type)
                {
                    if (device != null
                        && !devices.Contains(device.SystemDevice)
                        && ShouldBeInHierarchy(device.SystemDevice))
                    {
                        devices.Add(device.SystemDevice);
                        TargetInstance newInstance = DeviceToTargetInstance(device);
                        workflowModel.AddTargetInstance(ManufacturedType, newInstance);
                    }
                    break;
                }
            }

            // This part runs for any device, listed type or not: when the live device has a
            // non-empty identifier, every block of this type whose TargetId equals the system
            // device ID gets it as HardwareId. Example: a device whose ID is X reports identifier
            // H, so all blocks targeting X now carry H.
            string deviceId = device?.LiveDevice?.GetIdentifierString();
            if (!string.IsNullOrEmpty(deviceId))
            {
                string systemDeviceId = device.SystemDeviceID.ToString();
                foreach (IDesignTimeBlock block in workflowModel.GetBlocksByType(ManufacturedType))
                {
                    if (block.TargetId == systemDeviceId)
                        block.HardwareId = deviceId;
                }
            }
        }

        private void AddDevices(IList<ISystemDevice> deviceList)
        {
            // Each system device is resolved through the devices manager with no IsShowElement
            // check; a null managed device registers nothing and updates no blocks, because the
            // null-conditional reads stop both parts of AddDevice.
            foreach (ISystemDevice device in deviceList)
                AddDevice(GetManagedDevice(device));
        }

        private void RemoveDevices(IList<ISystemDevice> deviceList)
        {
            for (int i = 0; i < deviceList.Count; i++)
            {
                ISystemDevice device = deviceList[i];
                RemoveDevice(device);
            }
        }

        private void RemoveDevice(ISystemDevice device)
        {
            // Untracked devices are ignored, so removing one twice, or one never added, does
            // nothing.
            if (devices.Remove(device))
            {
                string deviceId = device.ID.ToString();
                workflowModel.RemoveTargetInstance(ManufacturedType, deviceId);
            }
        }

        private void ClearDevices()
        {
            // Each target instance is removed before the list is emptied, keeping the workflow
            // model in step with the tracked devices.
            for (int i = 0; i < devices.Count; i++)
            {
                string deviceId = devices[i].ID.ToString();
                workflowModel.RemoveTargetInstance(ManufacturedType, deviceId);
            }

            devices.Clear();
        }

        private static void SetDisplayName(TargetInstance instance, string newDisplayName)
        {
            // The existing tree element is edited in place, so anything holding that element sees
            // the new name.
            instance.TreeHierarchy.DisplayName = newDisplayName;
        }
        #endregion
    }
}

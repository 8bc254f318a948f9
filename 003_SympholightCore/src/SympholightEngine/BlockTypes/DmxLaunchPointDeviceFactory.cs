/*
 * Offers DMX thru-point blocks in the designer, one target per device that has a bus interface set
 * to DMX master direction. It plugs into the base factory, which tracks devices and calls
 * ShouldBeInHierarchy to filter them, DeviceToTargetInstance to build each target and
 * CreateInstanceBlock when a block is placed. When a direction attribute is copied onto a bus
 * interface, the owning device is re-tested and added or dropped, and each target's tree label
 * follows later changes to its display name.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dmx.Topology;
using SympholightCore.Workflow.Model;

namespace SympholightEngine.BlockTypes
{
    internal sealed class DmxLaunchPointDeviceFactory : DmxManufacturedBlockFactory
    {
        /// <summary>
        /// The base constructor already loads the current devices and subscribes to change events,
        /// so the overrides below run before this constructor body does.
        /// </summary>
        public DmxLaunchPointDeviceFactory(DevicesManager devicesManager, SympholightEngineLoadedScriptContainer loadedScripts, IEnumerable<SystemDeviceType> deviceTypes, IDesignTimeWorkflowModel workflowModel, ISynchronizationTarget synchronizationTarget)
            : base(Dmx512ThruPointBlock.Type, devicesManager, loadedScripts, deviceTypes, workflowModel, synchronizationTarget, VisualHierarchyTemplate)
        {
        }

        /// <summary>
        /// Static, so it exists before the base constructor stores it and builds targets from it.
        /// </summary>
        private static readonly HierarchyElement VisualHierarchyTemplate = new HierarchyElement(
            StringTable.DevicesCategory,
            StringTable.Dmx512ThruPointIdentifier,
            100,
            10,
            string.Empty,
            StringTable.Dmx512ThruPointDescription,
            true,
            true,
            false);

        /// <summary>
        /// The hardware ID comes from the device's live side and is null while it has none;
        /// SystemModel lets the block count the device's DMX master interfaces.
        /// </summary>
        protected override IDesignTimeBlock CreateInstanceBlock(IDesignTimeWorkflowModel workflowModel, string targetId, double x, double y, Guid guid, Guid contextGuid, WorkflowScheduleModes workflowMode, Guid scheduleGuid)
        {
            return new DynamicDMX512ThruPoint(workflowModel, targetId, GetHardwareId(targetId), x, y, guid, contextGuid, SystemModel, workflowMode, scheduleGuid);
        }

        protected override bool ShouldBeInHierarchy(ISystemDevice device)
        {
            return IsSourceOrGroupDevice(device);
        }

        /// <summary>
        /// Returns true at the first bus interface whose direction attribute reads Master;
        /// interfaces without the attribute are skipped, and a device with no interfaces gives
        /// false. Example: interfaces with no attribute, Slave, then Master give true at the third.
        /// </summary>
        private static bool IsSourceOrGroupDevice(ISystemDevice device)
        {
            bool shouldBeInHierarchy = false;
            foreach (BusInterface busInterface in device.BusInterfaces)
            {
                AttributeAccessor<DmxDirection> dmxDirection =
                    busInterface.GetAttribute<DmxDirection>(DmxMasterBusInterface.AttributeDirection);
                if (dmxDirection != null)
                {
                    shouldBeInHierarchy = dmxDirection.Value == DmxDirection.Master;
                    if (shouldBeInHierarchy)
                        break;
                }
            }

            return shouldBeInHierarchy;
        }

        protected override void ProcessAttributeChange(AttributeAccessorBase attribute)
        {
            base.ProcessAttributeChange(attribute);

            // Only direction changes can move a device in or out; AddDevice still requires a
            // listed device type and an untracked device, and RemoveDevice ignores untracked ones.
            if (attribute.Descriptor == DmxMasterBusInterface.AttributeDirection)
            {
                // some device is being changed now that an attribute was copied
                // we only care if it's a source, group, or former source/group
                SystemDevice device = ((BusInterface)attribute.Owner).Device;
                if (IsSourceOrGroupDevice(device))
                {
                    // the device is a source or group, make sure its in the list
                    AddDevice(device);
                }
                else
                {
                    // kick the device out if it's in the list
                    RemoveDevice(((BusInterface)attribute.Owner).Device);
                }
            }
        }

        protected override TargetInstance DeviceToTargetInstance(IManagedDevice device)
        {
            string hardwareId = null;
            if (device.LiveDevice != null)
                hardwareId = device.LiveDevice.GetIdentifierString();

            ISystemDevice systemDevice = device.SystemDevice;
            // Unlike the base version, the device name is used with no fallback, and each target
            // gets its own copy of the hierarchy element so renames touch only it.
            HierarchyElement deviceHierarchy =
                new HierarchyElement(VisualHierarchy) { DisplayName = systemDevice.Name };
            var newInstance = new TargetInstance(
                systemDevice.ID.ToString(),
                hardwareId,
                systemDevice.Name,
                systemDevice.Type.DisplayName,
                ManufacturedType,
                deviceHierarchy,
                device.SystemDeviceID
             );

            // The handler is static, so the target holds no reference back to this factory.
            newInstance.DisplayNameChanged += TargetInstance_NameChanged;

            return newInstance;
        }

        /// <summary>
        /// Handles the NameChanged event of the TargetInstance objects.
        /// </summary>
        /// <remarks>
        /// When the name of a device changes, a corresponding tree hierarchy element must be created and assigned.
        /// </remarks>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Torverex.Base.Utils.ValueChangedEventArgs{String}"/> instance containing the event data.</param>
        private static void TargetInstance_NameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            TargetInstance instance = (TargetInstance)sender;
            // The element is replaced by a copy carrying the new name rather than edited in place.
            var newHierarchy = new HierarchyElement(instance.TreeHierarchy) { DisplayName = e.NewValue };
            instance.TreeHierarchy = newHierarchy;
        }
    }
}

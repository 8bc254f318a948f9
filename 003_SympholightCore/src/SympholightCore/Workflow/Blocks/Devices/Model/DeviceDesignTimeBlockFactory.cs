using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Devices.Model
{
    /// <summary>
    /// Design-time factory of a device block: every device of the show whose type is one of the
    /// factory's device types is a target of the block (target id = the device id), added and
    /// removed as the devices manager reports the show's interfaces and endpoint devices.
    /// </summary>
    internal abstract class DeviceDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel m_owner;
        private readonly HashSet<ISystemDeviceType> m_deviceTypes;

        protected DeviceDesignTimeBlockFactory(IBlockType blockType, HierarchyElement hierarchy, IDevicesManager devicesManager,
            IEnumerable<ISystemDeviceType> deviceTypes, IDesignTimeWorkflowModel owner)
            : base(blockType, hierarchy)
        {
            if (devicesManager == null)
                throw new ArgumentNullException(nameof(devicesManager));
            m_owner = owner ?? throw new ArgumentNullException(nameof(owner));
            m_deviceTypes = new HashSet<ISystemDeviceType>(deviceTypes ?? new ISystemDeviceType[0]);
            DevicesManager = devicesManager;

            OnDevicesChanged(this, new ListChangedEventArgs<IManagedDevice>(null, devicesManager.GetInterfaces(), ListAction.Add));
            OnDevicesChanged(this, new ListChangedEventArgs<IManagedDevice>(null, devicesManager.GetEndpointDevices(), ListAction.Add));
            devicesManager.InterfacesChanged += OnDevicesChanged;
            devicesManager.EndpointDevicesChanged += OnDevicesChanged;
        }

        protected IDevicesManager DevicesManager { get; }

        /// <summary>
        /// Instance based blocks: one block per device.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks => true;

        private void OnDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            // An update reports the same devices as old and new items: they are removed and added
            // again, so a renamed device shows its new name.
            if (e.OldItems != null && e.Action != ListAction.Add)
            {
                foreach (var device in e.OldItems)
                {
                    if (device?.SystemDevice != null && m_deviceTypes.Contains(device.SystemDevice.Type))
                        m_owner.RemoveTargetInstance(ManufacturedType, device.SystemDevice.ID.ToString());
                }
            }

            if (e.NewItems != null && e.Action != ListAction.Remove && e.Action != ListAction.Clear)
            {
                foreach (var device in e.NewItems)
                {
                    var systemDevice = device?.SystemDevice;
                    if (systemDevice == null || !m_deviceTypes.Contains(systemDevice.Type))
                        continue;
                    var hierarchy = new HierarchyElement(VisualHierarchy) { DisplayName = systemDevice.Name };
                    m_owner.AddTargetInstance(ManufacturedType, new TargetInstance(systemDevice.ID.ToString(), device.LiveDevice?.GetIdentifierString(),
                        systemDevice.Name, systemDevice.Type.DisplayName, ManufacturedType, hierarchy, systemDevice.ID));
                }
            }
        }
    }
}

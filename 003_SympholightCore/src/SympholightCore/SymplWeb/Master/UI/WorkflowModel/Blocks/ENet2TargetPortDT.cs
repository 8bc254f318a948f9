namespace SympholightCore.SymplWeb.Master.UI.WorkflowModel.Blocks
{
    using Torverex.Contracts.Internal.Threading;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Contracts.Internal.Configuration.Types;
    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.ENet.Management;
    using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
    using SympholightCore.Workflow.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// A concrete class which specifies how to handle tracking ENet2.0 devices
    /// for blocks, which can address multiple devices on the system.
    /// </summary>
    internal sealed class ENet2TargetPortDT : TargetPortBase
    {
        /// <summary>
        /// The type of hierarchy information that will be used in the visual
        /// configuration of the designer.
        /// </summary>
        private static readonly HierarchyElement DefaultHierarchy = new HierarchyElement("DeviceName", "DeviceCategory", 100, 8, string.Empty, "Core", true, true, false);
        /// <summary>
        /// Maps each supported device type to the configuration class whose descriptors become the
        /// block's ports; it is built once per target port.
        /// </summary>
        private readonly Dictionary<ISystemDeviceType, Type> supportedENetDevicesMap;

        /// <summary>
        /// Initializes a new instance of the ENet2TargetPortDT class.
        /// </summary>
        /// <param name="deviceManager">A device manager from which to gather the specific devices</param>
        /// <param name="ethernetProvider">Provides the details of the ethernet bus</param>
        /// <param name="parent">A reference to the parent workflow model</param>
        /// <param name="synchronizationTarget">A reference to the synchronization target called back on</param>
        public ENet2TargetPortDT(IDevicesManager deviceManager, IEthernetBusDetailsProvider ethernetProvider, IDesignTimeWorkflowModel parent, ISynchronizationTarget synchronizationTarget) : base(ENet2BlockDefinition.BlockType, deviceManager, ethernetProvider, GetSupportedENetDevices(), parent, synchronizationTarget, DefaultHierarchy)
        {
            // The base constructor has already received the supported device list, and this map is
            // built from the same two type holders, so every supported type has an entry.
            this.supportedENetDevicesMap = GetSupportedLightsMap();
        }

        public Type GetConfigurationType(string identifier)
        {
            ISystemDevice device = this.GetSystemDevice(identifier);
            // Returns null for an unknown identifier, a device without a type, or a type missing
            // from the map; the block then shows only its base ports.
            if (device != null && device.Type != null && this.supportedENetDevicesMap.TryGetValue(device.Type, out Type deviceConfigurationType)) 
            {
                return deviceConfigurationType;
            }

            return null;
        }

        /// <summary>
        /// Constructs the shared block associated with this target port
        /// </summary>
        /// <param name="model">The parent workflow model</param>
        /// <param name="name">The name of the block</param>
        /// <param name="designerLocationX">The X position of the block in the designer</param>
        /// <param name="designerLocationY">The Y position of the block in the designer</param>
        /// <param name="blockId">The unique identifier of the block</param>
        /// <param name="datasetId">The unique identifier of the dataset associated with the block</param>
        /// <param name="mode">The specified scheduling mode of the block</param>
        /// <param name="targetId">The block's target identifier</param>
        /// <returns>The constructed block if supported, otherwise null</returns>
        internal override IDesignTimeBlock CreateBlock(
            IDesignTimeWorkflowModel model, string name, double designerLocationX, double designerLocationY,
            Guid blockId, Guid datasetId, WorkflowScheduleModes mode, Guid targetId)
        {
            IDesignTimeBlock block = base.CreateBlock(model, name, designerLocationX, designerLocationY, blockId, datasetId, mode, targetId);
            if (block != null)
            {
                // A non-null block always carries the block definition's display name in place of
                // whatever the base set.
                block.DisplayName = ENet2BlockDefinition.BlockType.DisplayName;
            }
            return block;
        }

        /// <summary>
        /// Constructs the block associated with this target port
        /// </summary>
        /// <param name="model">The parent workflow model</param>
        /// <param name="name">The name of the block</param>
        /// <param name="designerLocationX">The X position of the block in the designer</param>
        /// <param name="designerLocationY">The Y position of the block in the designer</param>
        /// <param name="blockId">The unique identifier of the block</param>
        /// <param name="datasetId">The unique identifier of the dataset associated with the block</param>
        /// <param name="mode">The specified scheduling mode of the block</param>
        /// <param name="targetId">The block's target identifier</param>
        /// <returns>The constructed block if supported, otherwise null</returns>
        protected override IDesignTimeBlock CreateDesignBlock(
            IDesignTimeWorkflowModel model, string name, double designerLocationX, double designerLocationY,
            Guid blockId, Guid datasetId, WorkflowScheduleModes mode, Guid targetId)
        {
            // The identifier comes from GetIdentifer(name), so the first port refresh runs against
            // that value before any target change.
            return new ENet2BlockDT(model, name, GetIdentifer(name), this, designerLocationX, designerLocationY, blockId, datasetId, mode, targetId);
        }

        /// <summary>
        /// Get's the target instance for an individual device given the device object.
        /// This will provide the list of possible names as well as the visual representation
        /// of the name.
        /// </summary>
        /// <param name="device">The managed target device</param>
        /// <returns>The target instance for the device</returns>
        protected override TargetInstance GetTargetInstance(IManagedDevice device)
        {
            // Get the name to use for the runtime target, which is the best "name" used to
            // locate the target at runtime.
            string targetName = null;
            // A device without a live connection still gets a target instance, but with a null
            // runtime name.
            if (device.LiveDevice != null)
            {
                targetName = device.LiveDevice.GetIdentifierString();
            }
            var systemDevice = device.SystemDevice;

            // Now Initialize the target instance
            HierarchyElement hierarchy = new HierarchyElement(VisualHierarchy)
            {
                DisplayName = systemDevice.Name
            };
            // The instance is keyed by the system device's ID as a string, which is the identifier
            // later passed to GetConfigurationType.
            TargetInstance instance = new TargetInstance(systemDevice.ID.ToString(), targetName, systemDevice.Name, systemDevice.Type.DisplayName, ManufacturedType, hierarchy, device.SystemDeviceID);

            // The hierarchy element is replaced with a copy rather than edited in place, so the
            // tree takes the new display name through the TreeHierarchy setter.
            instance.DisplayNameChanged += (source, e) =>
            {
                var sourceInstance = (TargetInstance)source;
                HierarchyElement cachedHierarchy = new HierarchyElement(sourceInstance.TreeHierarchy) { DisplayName = e.NewValue };
                sourceInstance.TreeHierarchy = cachedHierarchy;
            };
            return instance;
        }

        /// <summary>
        /// A helper method to retrieve a list of supported ENet devices for
        /// this target port type.
        /// </summary>
        /// <returns>A list of supported ENet device types</returns>
        static IEnumerable<ISystemDeviceType> GetSupportedENetDevices()
        {
            // Only public static fields typed as ISystemDeviceType count; other fields on these
            // classes are skipped.
            List<ISystemDeviceType> devices = new List<ISystemDeviceType>();

            // Add the ENet1 devices to the supported device list
            devices.AddRange(
                typeof(LegacyENetControllerTypes)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(name => typeof(ISystemDeviceType).IsAssignableFrom(name.FieldType))
                .Select(name => name.GetValue(null))
                .OfType<ISystemDeviceType>());

            // Add the ENet2 devices to the supported device list
            devices.AddRange(
                typeof(SymplNodeTypes)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(name => typeof(ISystemDeviceType).IsAssignableFrom(name.FieldType))
                .Select(name => name.GetValue(null))
                .OfType<ISystemDeviceType>());

            return devices;
        }

        /// <summary>
        /// A helper method to create a map of device type to class needed for
        /// configuring the device for this target port type.
        /// </summary>
        /// <returns>A map of device types to device configurations</returns>
        static Dictionary<ISystemDeviceType, Type> GetSupportedLightsMap()
        {
            Dictionary<ISystemDeviceType, Type> deviceMap = new Dictionary<ISystemDeviceType, Type>();

            // Get the legacy devices from the supported device types and map the
            // legacy configuration, apart from the Butler Classic, which uses the
            // ENet1 configuration.
            List<ISystemDeviceType> legacyDevices = new List<ISystemDeviceType>();
            // Uses the same reflection filter as GetSupportedENetDevices, so the map keys match
            // the supported device list.
            legacyDevices.AddRange(
                typeof(LegacyENetControllerTypes)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(name => typeof(ISystemDeviceType).IsAssignableFrom(name.FieldType))
                .Select(name => name.GetValue(null))
                .OfType<ISystemDeviceType>());

            // ButlerClassic must be one of the legacy fields for the override below to replace an
            // existing entry rather than add a new one.
            ISystemDeviceType butlerType = LegacyENetControllerTypes.ButlerClassic;
            foreach (ISystemDeviceType device in legacyDevices)
            {
                deviceMap[device] = typeof(ENet2DeviceConfigurationLegacy);
            }
            // This must come after the loop, since the loop maps every legacy type, Butler Classic
            // included, to the legacy configuration.
            deviceMap[butlerType] = typeof(ENet1DeviceConfiguration);

            // Get the ENet2.0 devices and map them out appropriately depending on the
            // hardware type of them.
            IEnumerable<ISystemDeviceType> symplDevices = typeof(SymplNodeTypes)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(name => typeof(ISystemDeviceType).IsAssignableFrom(name.FieldType))
                .Select(name => name.GetValue(null))
                .OfType<ISystemDeviceType>();
            foreach (ISystemDeviceType device in symplDevices)
            {
                // Only the gateway hardware types get the Pro configuration with its extra timing
                // properties; every other node type, including an unrecognised hardware type,
                // falls back to the plain Sympl configuration.
                var hardwareType = ENetDeviceTypeMappings.FindSymplHardwareType(device);
                if (hardwareType == Torverex.Devices.Contracts.Internal.Enet.Protocol.SymplHardwareType.DMXGateway ||
                    hardwareType == Torverex.Devices.Contracts.Internal.Enet.Protocol.SymplHardwareType.SCIIDGateway ||
                    hardwareType == Torverex.Devices.Contracts.Internal.Enet.Protocol.SymplHardwareType.DMXGatewaySCIIDGateway)
                {
                    deviceMap[device] = typeof(ENet2DeviceConfigurationSymplPro);
                }
                else
                {
                    deviceMap[device] = typeof(ENet2DeviceConfigurationSympl);
                }
            }

            return deviceMap;
        }
    }
}

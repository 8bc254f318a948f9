/*
 * Builds the workflow block for ENet and Sympl devices, whose output ports mirror the readable
 * properties of the device's configuration class. When constructed, SymplDeviceBlockManager maps
 * each supported system device type to a configuration class, and a block asks it through
 * GetTargetType which class fits its target. SymplDeviceDesignTimeBlock then reflects over that
 * class's public static property descriptors and skips write-only and hard-coded ones. It chooses
 * an Int64, Double, Bool or String port for each remaining descriptor and reuses existing ports
 * whose identifier and data type still match. The port set is computed in the constructor and
 * recomputed whenever the target is about to change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SympholightCore.Workflow.Blocks
{
    using Torverex.Base.Exceptions;
    using Torverex.Contracts.Internal.Threading;
    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal.Devices;
    using Torverex.Devices;
    using Torverex.Devices.Configuration;
    using Torverex.Devices.DeviceManagement;
    using Torverex.Devices.ENet.Management;
    using Torverex.Devices.ENet.Protocol;
    using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;

    #region Block Type

    internal sealed class SymplDeviceDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Resolves the configuration class of a target. It must be assigned before the first
        /// UpdateBlockPorts call, which dereferences it.
        /// </summary>
        private readonly SymplDeviceBlockManager m_manager;
        /// <summary>
        /// Snapshot of the ports the block has straight after base construction. Every rebuild
        /// starts from these, so ports added for a previous target disappear unless they are
        /// matched again.
        /// </summary>
        private readonly ReadOnlyCollection<IDesignTimePort> m_ports;

        public SymplDeviceDesignTimeBlock(IDesignTimeWorkflowModel parentModel,
                                          string targetId,
                                          string name,
                                          SymplDeviceBlockManager manager,
                                          double x,
                                          double y,
                                          Guid id,
                                          Guid blockInstanceId,
                                          WorkflowScheduleModes scheduleMode,
                                          Guid workflowExecutionContextId)
            : base(parentModel,
                   SymplDeviceBlockType.BlockType,
                   targetId,
                   name,
                   x,
                   y,
                   id,
                   blockInstanceId,
                   scheduleMode, workflowExecutionContextId)
        {
            this.m_manager = manager;
            this.m_ports = new List<IDesignTimePort>(this.Ports).AsReadOnly();

            // Adds the device-specific ports for the initial target.
            this.UpdateBlockPorts(targetId);
        }

        #region hard-coded properties

        /// <summary>
        /// Property descriptors that never become ports, even when the configuration class exposes
        /// them. They are matched with List.Contains, so by the descriptors' own equality.
        /// </summary>
        private static readonly List<PropertyDescriptorBase> s_hardCodedProperties = new()
        {
            Torverex.Devices.ENet.Management.ENet1DeviceConfiguration.DeviceType,
            Torverex.Devices.ENet.Management.ENet1DeviceConfiguration.FileNameProperty,
            Torverex.Devices.ENet.Management.ENet1DeviceConfiguration.ExtraProperty,

            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.DeviceType,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.PortProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.FanTypeProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.FanRpmProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.DateTimeProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.DryContactStateProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.ConnectedToMacAddressProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationLegacy.MacAddressProperty,

            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.DeviceType,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.PortProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.ProtocolVersionProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.DeviceGroupIdProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.HardwareTypeProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.ConnectedToMacAddressProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.MacAddressProperty,

            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.MinFrameDistanceProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.BreakLengthProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.MabLengthProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.RdmBreakLengthProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.RdmMabLengthProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.RdmPacketSpaceProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.RdmDiscTimeoutProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.StartupBehaviorProperty,
            Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSymplPro.OfflineBehaviorProperty,
        };

        #endregion

        /// <summary>
        /// Runs before the target changes and rebuilds the ports for the incoming target id.
        /// </summary>
        protected override void OnTargetIdChanging(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanging(oldTargetId, newTargetId);

            // With no manager the target's configuration class cannot be resolved, so the ports
            // are left untouched.
            if (this.m_manager != null)
            {
                this.UpdateBlockPorts(newTargetId);
            }
        }

        /// <summary>
        /// Recomputes the full port list for targetId. It takes the fixed ports from m_ports plus
        /// one output port per readable, non-hard-coded property descriptor of the target's
        /// configuration class. An unknown or unmapped target yields a null type, so only the fixed
        /// ports remain.
        /// </summary>
        private void UpdateBlockPorts(string targetId)
        {
            List<IDesignTimePort> ports = new List<IDesignTimePort>(this.m_ports);

            // The manager's device-type mapping, not the target object, decides which
            // configuration class supplies the properties.
            Type targetType = this.m_manager.GetTargetType(targetId);

            List<PropertyDescriptorBase> hardwareSpecificProperties = new();
            // FlattenHierarchy includes public static descriptors inherited from base
            // configuration classes. GetValue(null) reads static fields, and OfType drops fields
            // whose value is null.
            if (targetType != null && typeof(Torverex.Base.Devices.DeviceConfiguration).IsAssignableFrom(targetType))
            {
                hardwareSpecificProperties.AddRange(
                    targetType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy)
                    .Where(field => typeof(PropertyDescriptorBase).IsAssignableFrom(field.FieldType))
                    .Select(field => field.GetValue(null))
                    .OfType<PropertyDescriptorBase>()
                    );
            }

            // Reflection does not guarantee field order, so sorting by identifier gives a
            // repeatable port order across rebuilds.
            hardwareSpecificProperties.Sort((x, y) => { return StringLogicalComparer.Compare(x.Identifier, y.Identifier); });

            foreach (PropertyDescriptorBase propertyDescriptor in hardwareSpecificProperties)
            {
                // Write-only properties have no value to output, and hard-coded ones are excluded
                // by the list above.
                if (propertyDescriptor.PropertyAccess != PropertyAccess.WriteOnly && !s_hardCodedProperties.Contains(propertyDescriptor))
                {
                    // The data type defaults to string, which also covers enums and any type the
                    // checks below do not recognise.
                    IBlockDataType blockPropertyType = StringBlockProperty.Type;
                    if (this.IsNumberType(propertyDescriptor.ValueType))
                    {
                        // Integral and decimal properties get a 64-bit integer port.
                        blockPropertyType = Int64BlockProperty.Type;
                    }
                    else if (this.IsFractionalNumber(propertyDescriptor.ValueType) || this.IsENetTemperature(propertyDescriptor.ValueType))
                    {
                        // ENet temperature and sensor value types are exposed as doubles, like
                        // float and double properties.
                        blockPropertyType = DoubleBlockProperty.Type;
                    }
                    else if (this.IsBoolean(propertyDescriptor.ValueType))
                    {
                        blockPropertyType = BoolBlockProperty.Type;
                    }

                    bool propertyFound = false;
                    // The port identifier is the block prefix plus the descriptor identifier with
                    // the data-id delimiter removed; the unmodified identifier becomes the display
                    // name.
                    string identifier = SymplDeviceBlockType.IdentifierPrefix + propertyDescriptor.Identifier.Replace(Torverex.Base.Constants.DataIdDelimeterString, string.Empty);

                    // Searches the ports currently on the block, not the snapshot, so a port from
                    // the previous target with the same identifier and data type is reused as the
                    // same instance. A port whose identifier matches but whose type differs is
                    // replaced by a new one.
                    foreach (IDesignTimePort port in this.Ports)
                    {
                        if (port.PortDescriptor.Identifier == identifier && (port.PortDescriptor is DataPortDescriptor) &&
                            ((DataPortDescriptor)port.PortDescriptor).DataType == blockPropertyType)
                        {
                            // The reused port is placed after the fixed ports, in sorted property
                            // order.
                            ports.Add(port);

                            propertyFound = true;
                            break;
                        }
                    }

                    // New ports are active outputs whose descriptor class matches the data type
                    // chosen above.
                    if (!propertyFound)
                    {
                        if (blockPropertyType == Int64BlockProperty.Type)
                        {
                            ports.Add(new Int64PortDescriptor(identifier,
                                                              propertyDescriptor.Identifier,
                                                              PortDirection.Out,
                                                              AllowedPortModes.Active,
                                                              null).CreateDesignTimePort(this));
                        }
                        else if (blockPropertyType == DoubleBlockProperty.Type)
                        {
                            ports.Add(new DoublePortDescriptor(identifier,
                                                               propertyDescriptor.Identifier,
                                                               PortDirection.Out,
                                                               AllowedPortModes.Active,
                                                               null).CreateDesignTimePort(this));
                        }
                        else if (blockPropertyType == BoolBlockProperty.Type)
                        {
                            ports.Add(new BoolPortDescriptor(identifier,
                                                             propertyDescriptor.Identifier,
                                                             PortDirection.Out,
                                                             AllowedPortModes.Active,
                                                             null).CreateDesignTimePort(this));
                        }
                        else
                        {
                            ports.Add(new StringPortDescriptor(identifier,
                                                               propertyDescriptor.Identifier,
                                                               PortDirection.Out,
                                                               AllowedPortModes.Active,
                                                               null).CreateDesignTimePort(this));
                        }
                    }
                }
            }

            // Replaces the whole port set, so any port not collected above is removed.
            this.SetPorts(ports);
        }

        /// <summary>
        /// Type.GetTypeCode returns an enum's underlying integral code, so enums are rejected first
        /// and end up as string ports. Decimal is counted here, which gives decimal properties an
        /// Int64 port.
        /// </summary>
        private bool IsNumberType(Type t)
        {
            if (t.IsEnum)
            {
                return false;
            }

            TypeCode tc = Type.GetTypeCode(t);
            if (tc == TypeCode.SByte ||
                tc == TypeCode.Int16 ||
                tc == TypeCode.Int32 || 
                tc == TypeCode.Int64 ||
                tc == TypeCode.Byte ||
                tc == TypeCode.UInt16 ||
                tc == TypeCode.UInt32 ||
                tc == TypeCode.UInt64 ||
                tc == TypeCode.Decimal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only float and double count as fractional; decimal is handled by IsNumberType.
        /// </summary>
        private bool IsFractionalNumber(Type t)
        {
            TypeCode tc = Type.GetTypeCode(t);
            if (tc == TypeCode.Single ||
                tc == TypeCode.Double)
            {
                return true;
            }

            return false;
        }

        private bool IsBoolean(Type t)
        {
            TypeCode tc = Type.GetTypeCode(t);
            if (tc == TypeCode.Boolean)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// IsAssignableFrom also accepts types derived from ENetTemperature or
        /// ENetECubeSensorValue, so UpdateBlockPorts maps those to double ports as well.
        /// </summary>
        private bool IsENetTemperature(Type t)
        {
            return (typeof(Torverex.Devices.ENet.Protocol.ENetTemperature).IsAssignableFrom(t)) ||
                (typeof(Torverex.Devices.ENet.Protocol.ENetECubeSensorValue).IsAssignableFrom(t));
        }
    }

    #endregion

    #region Block Manager

    internal sealed class SymplDeviceBlockManager : SympholightDevicesBlockManager
    {
        /// <summary>
        /// Maps each supported system device type to the configuration class whose property
        /// descriptors define the block's ports. It is built once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly Dictionary<SystemDeviceType, Type> m_targetTypeMapping;

        /// <summary>
        /// The supported device types come from a static helper because the base constructor call
        /// runs before any instance state exists.
        /// </summary>
        public SymplDeviceBlockManager(DevicesManager devicesManager,
                                       ResourceAllocationManager resourceManager,
                                       IDesignTimeWorkflowModel parentWorkflow,
                                       ISynchronizationTarget callThreadSynchronizationTarget)
            : base(SymplDeviceBlockType.BlockType, 
                   devicesManager,
                   resourceManager,
                   GetENetDevicesSystemDeviceTypes(),
                   parentWorkflow,
                   callThreadSynchronizationTarget,
                   NodeHierarchyElement)
        {
            // Built after the base constructor, so GetTargetType must not be needed before this
            // point.
            this.m_targetTypeMapping = this.CreateTypeMapping();
        }

        /// <summary>
        /// Places Sympl device blocks in the platforms hierarchy with the Sympl block image.
        /// </summary>
        private static readonly HierarchyElement NodeHierarchyElement = new HierarchyElement
        (
            TorverexCoreStrings.Platforms,
            SympholightCoreStrings.SymplDeviceManagement,
            100,
            8,
            string.Empty,
            SympholightCoreImages.SymplDeviceBlock,
            displayImageOnPropertyBrowser: true,
            displayParentImageOnBlock: true,
            displayImageOnBlock: false
        );

        /// <summary>
        /// Returns null when the target has no device properties, when its type is not a
        /// SystemDeviceType, or when that type has no entry in the mapping.
        /// </summary>
        public Type GetTargetType(string targetId)
        {
            SystemDeviceType deviceType = this.GetDeviceProperties(targetId)?.Type as SystemDeviceType;
            if (deviceType != null && this.m_targetTypeMapping.TryGetValue(deviceType, out Type targetType))
            {
                return targetType;
            }

            return null;
        }

        /// <summary>
        /// Lets the base manager create the block, then overwrites its display name with the block
        /// type's display name; a null result is passed through unchanged.
        /// </summary>
        internal override IDesignTimeBlock Create(IDesignTimeWorkflowModel parentWorkflow,
                                                  string targetId,
                                                  double x,
                                                  double y,
                                                  Guid id,
                                                  Guid blockInstanceId,
                                                  WorkflowScheduleModes scheduleMode,
                                                  Guid workflowExecutionContextId)
        {
            IDesignTimeBlock block = base.Create(parentWorkflow, targetId, x, y, id, blockInstanceId, scheduleMode, workflowExecutionContextId);
            if (block != null)
            {
                block.DisplayName = SymplDeviceBlockType.BlockType.DisplayName;
            }
            return block;
        }

        protected override IDesignTimeBlock CreateDesignTimeBlock(IDesignTimeWorkflowModel parentWorkflow,
                                                                  string targetId,
                                                                  double x,
                                                                  double y,
                                                                  Guid id,
                                                                  Guid blockInstanceId, 
                                                                  WorkflowScheduleModes scheduleMode, 
                                                                  Guid workflowExecutionContextId)
        {
            return new SymplDeviceDesignTimeBlock(parentWorkflow,
                                                  targetId,
                                                  this.GetTargetName(targetId),
                                                  this,
                                                  x,
                                                  y,
                                                  id,
                                                  blockInstanceId,
                                                  scheduleMode,
                                                  workflowExecutionContextId);
        }

        /// <summary>
        /// Describes one managed device as a selectable target. The target is keyed by the system
        /// device ID as a string and placed under this manager's visual hierarchy, under the device
        /// name.
        /// </summary>
        protected override TargetInstance CreateTargetInstance(IManagedDevice managedDevice)
        {
            string identifierString = null;

            // The identifier string is read only when a live device is present; otherwise it stays
            // null.
            if (managedDevice.LiveDevice != null)
            {
                identifierString = managedDevice.LiveDevice.GetIdentifierString();
            }

            ISystemDevice device = managedDevice.SystemDevice;
            HierarchyElement treeHierarchy = new HierarchyElement(this.VisualHierarchy)
            {
                DisplayName = device.Name
            };

            TargetInstance targetInstance = new TargetInstance(device.ID.ToString(),
                                                               identifierString,
                                                               device.Name,
                                                               device.Type.DisplayName,
                                                               this.ManufacturedType,
                                                               treeHierarchy,
                                                               managedDevice.SystemDeviceID);

            // On rename, a new HierarchyElement built from the current tree hierarchy with the new
            // name is assigned, so the tree entry follows the display name.
            targetInstance.DisplayNameChanged += (s, value) =>
            {
                TargetInstance ti = (TargetInstance)s;
                HierarchyElement visualHierarchy = new HierarchyElement(ti.TreeHierarchy)
                {
                    DisplayName = value.NewValue
                };
                ti.TreeHierarchy = visualHierarchy;
            };

            return targetInstance;
        }

        /// <summary>
        /// Collects every public static SystemDeviceType field declared on the legacy ENet
        /// controller types and on the Sympl node types, legacy types first. Without
        /// FlattenHierarchy, static fields inherited from base classes are not included.
        /// </summary>
        private static IEnumerable<SystemDeviceType> GetENetDevicesSystemDeviceTypes()
        {
            List<SystemDeviceType> systemDeviceTypes = new();

            systemDeviceTypes.AddRange
            (
                typeof(LegacyENetControllerTypes)
                .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Where(field => typeof(SystemDeviceType).IsAssignableFrom(field.FieldType))
                .Select(field => field.GetValue(null))
                .OfType<SystemDeviceType>()
            );

            systemDeviceTypes.AddRange
            (
                typeof(SymplNodeTypes)
                .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Where(field => typeof(SystemDeviceType).IsAssignableFrom(field.FieldType))
                .Select(field => field.GetValue(null))
                .OfType<SystemDeviceType>()
            );

            return systemDeviceTypes;
        }

        /// <summary>
        /// Legacy controllers map to the legacy ENet2 configuration, with one override for
        /// ButlerClassic. Sympl nodes map to the Pro or the standard Sympl configuration by
        /// hardware type. Indexer assignment overwrites an existing entry instead of throwing when
        /// a device type is seen twice.
        /// </summary>
        private Dictionary<SystemDeviceType, Type> CreateTypeMapping()
        {
            Dictionary<SystemDeviceType, Type> mapping = new();

            foreach (SystemDeviceType deviceType in typeof(LegacyENetControllerTypes)
                .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Where(field => typeof(SystemDeviceType).IsAssignableFrom(field.FieldType))
                .Select(field => field.GetValue(null))
                .OfType<SystemDeviceType>()
            )
            {
                mapping[deviceType] = typeof(ENet2DeviceConfigurationLegacy);
            }

            // Must come after the legacy loop, which has just mapped ButlerClassic to the ENet2
            // legacy configuration; this line replaces that entry with the ENet1 configuration.
            mapping[LegacyENetControllerTypes.ButlerClassic] = typeof(ENet1DeviceConfiguration);

            foreach (SystemDeviceType deviceType in typeof(SymplNodeTypes)
                .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Where(field => typeof(SystemDeviceType).IsAssignableFrom(field.FieldType))
                .Select(field => field.GetValue(null))
                .OfType<SystemDeviceType>()
            )
            {
                // Node6D8Pro, Node8 and Node8Pro get the Pro configuration. Every other hardware
                // type, including any value not listed in the switch, falls through to the
                // standard Sympl configuration.
                SymplHardwareType symplHardwareType = ENetDeviceTypeMappings.FindSymplHardwareType(deviceType);
                switch (symplHardwareType)
                {
                    case SymplHardwareType.Node6D8Pro:
                    case SymplHardwareType.Node8:
                    case SymplHardwareType.Node8Pro:
                        mapping[deviceType] = typeof(ENet2DeviceConfigurationSymplPro);
                        break;

                    default:
                        mapping[deviceType] = typeof(ENet2DeviceConfigurationSympl);
                        break;
                }
            }

            return mapping;
        }
    }

    #endregion
}

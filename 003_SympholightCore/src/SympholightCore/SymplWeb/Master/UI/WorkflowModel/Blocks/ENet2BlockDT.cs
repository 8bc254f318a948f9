namespace SympholightCore.SymplWeb.Master.UI.WorkflowModel.Blocks
{
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;
    using Torverex.Contracts.Internal;
    using Torverex.Devices.ENet.Protocol;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Torverex.Base.Devices;
    using Torverex.Devices.ENet.Management;
    using Torverex.Contracts.Internal.Devices;
    using Torverex.Base.Utils;

    /// <summary>
    /// Provides a block, which controls a specific device on the network.
    /// </summary>
    internal sealed class ENet2BlockDT : TargetBasedDesignTimeBlock
    {
        private readonly ENet2TargetPortDT targetPort;
        private readonly ReadOnlyCollection<IDesignTimePort> allENetDevicePorts;

        /// <summary>
        /// Initializes a new instance of the ENet2BlockDT class.
        /// </summary>
        public ENet2BlockDT(IDesignTimeWorkflowModel model, string name, string targetId, ENet2TargetPortDT targetPort, double designerLocationX, double designerLocationY, Guid guid, Guid assemblyGuid, WorkflowScheduleModes schedulingMode, Guid dataSetGuid) : base(model, ENet2BlockDefinition.BlockType, name, targetId, designerLocationX, designerLocationY, guid, assemblyGuid, schedulingMode, dataSetGuid, 80)
        {
            this.targetPort = targetPort;
            // The block's ports at construction time form the fixed base set; every refresh starts
            // again from this snapshot, so device-specific ports from an earlier target are
            // dropped rather than piling up.
            this.allENetDevicePorts = new List<IDesignTimePort>(this.Ports).AsReadOnly();
            // Runs from the constructor, so targetPort must already be assigned above; a null
            // targetPort here would throw, unlike the guarded call in OnTargetIdChanging.
            this.UpdateAllENetDevicePorts(targetId);
        }

        /// <summary>
        /// A list of property descriptors, which we do NOT want to expose ports
        /// for.  This gives us a little bit more of a clean slate in terms of
        /// what needs to be available.
        /// </summary>
        static readonly List<PropertyDescriptorBase> UntouchedProperties = new List<PropertyDescriptorBase>()
        { 
            ENet1DeviceConfiguration.DeviceType,
            ENet1DeviceConfiguration.FileNameProperty,
            ENet1DeviceConfiguration.ExtraProperty,
            ENet2DeviceConfigurationLegacy.DeviceType,
            ENet2DeviceConfigurationLegacy.PortProperty,
            ENet2DeviceConfigurationLegacy.FanTypeProperty,
            ENet2DeviceConfigurationLegacy.FanRpmProperty,
            ENet2DeviceConfigurationLegacy.DateTimeProperty,
            ENet2DeviceConfigurationLegacy.DryContactStateProperty,
            ENet2DeviceConfigurationLegacy.ConnectedToMacAddressProperty,
            ENet2DeviceConfigurationLegacy.MacAddressProperty,
            ENet2DeviceConfigurationSympl.DeviceType,
            ENet2DeviceConfigurationSympl.PortProperty,
            ENet2DeviceConfigurationSympl.ProtocolVersionProperty,
            ENet2DeviceConfigurationSympl.DeviceGroupIdProperty,
            ENet2DeviceConfigurationSympl.HardwareTypeProperty,
            ENet2DeviceConfigurationSympl.ConnectedToMacAddressProperty,
            ENet2DeviceConfigurationSympl.MacAddressProperty,
            ENet2DeviceConfigurationSymplPro.MinFrameDistanceProperty,
            ENet2DeviceConfigurationSymplPro.BreakLengthProperty,
            ENet2DeviceConfigurationSymplPro.MabLengthProperty,
            ENet2DeviceConfigurationSymplPro.RdmBreakLengthProperty,
            ENet2DeviceConfigurationSymplPro.RdmMabLengthProperty,
            ENet2DeviceConfigurationSymplPro.RdmPacketSpaceProperty,
            ENet2DeviceConfigurationSymplPro.RdmDiscTimeoutProperty,
            ENet2DeviceConfigurationSymplPro.StartupBehaviorProperty,
            ENet2DeviceConfigurationSymplPro.OfflineBehaviorProperty
        };

        /// <summary>
        /// We have to interrupt the normal base property handling for this, as we
        /// need to manipulate the available ports based on this property being 
        /// available.
        /// </summary>
        /// <param name="oldTargetId">The device's current identifier</param>
        /// <param name="newTargetId">The device's new identifier</param>
        protected override void OnTargetIdChanging(string oldTargetId, string newTargetId)
        {
            // The base handling runs first, and the ports are then rebuilt for the new identifier
            // rather than the old one.
            base.OnTargetIdChanging(oldTargetId, newTargetId);
            {
                // Without a target port there is no way to look up a configuration type, so the
                // existing ports are left as they are.
                if (targetPort != null)
                {
                    this.UpdateAllENetDevicePorts(newTargetId);
                }
            }
        }

        /// <summary>
        /// Modifies the list of output ports, which are available based on the
        /// specific targeted device.  This permits each block to have outputs
        /// customized to the specific device being targeted.
        /// </summary>
        /// <param name="target">A reference to the device target.</param>
        private void UpdateAllENetDevicePorts(string target)
        {
            // We start by constructing a copy of all of the already known ports.  We want to modify
            // that copy only.
            List<IDesignTimePort> allPorts = new List<IDesignTimePort>(allENetDevicePorts);

            // Get the configuration for the selected ENet device.  NOTE - if we cannot
            // get the configuration, then we will fail to create output ports based
            // on the specific device type.
            Type deviceConfigType = targetPort.GetConfigurationType(target);
            // Stays empty when the device or its type is unknown or unmapped, in which case only
            // the base ports survive the refresh.
            List<PropertyDescriptorBase> devicePropertyDescriptors = new List<PropertyDescriptorBase>();
            if (deviceConfigType != null && typeof(DeviceConfiguration).IsAssignableFrom(deviceConfigType))
            {
                // Collects every public static descriptor field, including inherited ones through
                // FlattenHierarchy, so a derived configuration also exposes its base class's
                // properties.
                devicePropertyDescriptors.AddRange(
                    deviceConfigType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                    .Where(name => typeof(PropertyDescriptorBase).IsAssignableFrom(name.FieldType))
                    .Select(name => name.GetValue(null))
                    .OfType<PropertyDescriptorBase>());
            }

            #region Now Build Out the Device Ports

            //
            // Now based on the available property descriptors, construct some ports
            // for them.
            //
            // Sort the property descriptors based on their identifiers for a more consistent listing
            devicePropertyDescriptors.Sort((x, y) => StringLogicalComparer.Compare(x.Identifier, y.Identifier));

            // The sort above uses a logical comparer, so identifiers with numbers order naturally,
            // for example "OUTPUT_2" before "OUTPUT_10", giving a stable port order between
            // refreshes.
            foreach (PropertyDescriptorBase descriptor in devicePropertyDescriptors)
            {
                // Ignore any write only registers
                if (descriptor.PropertyAccess == PropertyAccess.Write || UntouchedProperties.Contains(descriptor))
                {
                    // Write-only properties cannot feed an output, and the listed descriptors are
                    // kept off the block on purpose; a duplicate entry in UntouchedProperties is
                    // harmless.
                    continue;
                }

                // Get the appropriate data type for the output
                // NOTE -- integers, floating point values, sensor values and booleans get
                // their own types, everything else is treated as a string
                IBlockDataType dataType = StringBlockDataType.Instance;
                // The checks run in this order and the first match wins; anything unmatched,
                // including enums, stays a string port.
                if (IsNumeric(descriptor.ValueType))
                {
                    dataType = Int64BlockDataType.Instance;
                }
                else if (IsFloatingPoint(descriptor.ValueType) || IsSensorValue(descriptor.ValueType))
                {
                    // Floating point values and temperature or sensor values share the double port
                    // type.
                    dataType = DoubleBlockProperty.Type;
                }
                else if (IsBool(descriptor.ValueType))
                {
                    dataType = BoolBlockDataType.Instance;
                }

                // See if the port already exists, so do not blow away any port bindings
                // on refreshes etc.
                bool portFound = false;
                // The "OUTPUT_" prefix is stripped, so "OUTPUT_Level" becomes "ENetValue_Level";
                // two identifiers that differ only by that prefix would map to the same port name.
                string name = $"ENetValue_{descriptor.Identifier.Replace("OUTPUT_", string.Empty)}";
                // Searches the current ports, not the base snapshot, so a port created for the
                // previous target can be reused along with its bindings.
                foreach (IDesignTimePort port in this.Ports)
                {
                    if (port.PortDescriptor.Identifier == name)
                    {
                        DataPortDescriptor currentDescriptor = port.PortDescriptor as DataPortDescriptor;
                        // A port is reused only when its data type still matches; if the type
                        // changed, a new port is created and the old one, with its bindings, is
                        // dropped.
                        if (currentDescriptor != null && currentDescriptor.DataType == dataType)
                        {
                            allPorts.Add(port);
                            portFound = true;
                            break;
                        }
                    }
                }

                // The branches below must follow the same type choice made above, or a new port
                // would never match on the next refresh and would be recreated each time.
                if (!portFound)
                {
                    // Create an out port based on that property, based on the type of data
                    // that it contains.
                    if (dataType == Int64BlockDataType.Instance)
                    {
                        allPorts.Add(new Int64PortDescriptor(
                            name,
                            descriptor.Identifier,
                            PortDirection.Out,
                            AllowedPortModes.Active).CreateDesignTimePort(this));
                    }
                    else if (dataType == DoubleBlockProperty.Type)
                    {
                        allPorts.Add(new DoublePortDescriptor(
                            name,
                            descriptor.Identifier,
                            PortDirection.Out,
                            AllowedPortModes.Active).CreateDesignTimePort(this));
                    }
                    else if (dataType == BoolBlockDataType.Instance)
                    {
                        allPorts.Add(new BoolPortDescriptor(
                            name,
                            descriptor.Identifier,
                            PortDirection.Out,
                            AllowedPortModes.Active).CreateDesignTimePort(this));
                    }
                    else
                    {
                        allPorts.Add(new StringPortDescriptor(
                            name,
                            descriptor.Identifier,
                            PortDirection.Out,
                            AllowedPortModes.Active).CreateDesignTimePort(this));
                    }
                }
            }

            #endregion

            // Replaces the whole port set in one call: the base ports followed by the device ports
            // in sorted order.
            this.SetPorts(allPorts);
        }

        /// <summary>
        /// A helper method to determine if a given type descriptor is a primitive integral
        /// type.  If so, it can be the target of a numeric port.
        /// </summary>
        /// <param name="type">The supposed numeric type</param>
        /// <returns>If the type is a primitive numeric</returns>
        private static bool IsNumeric(Type type)
        {
            // If the type is an enumeration type, it is not
            // treated as a numeric
            if (type.IsEnum)
            {
                // Enums are excluded here even when their underlying type code is integral, so
                // they fall through to the string port.
                return false;
            }

            // Now just determine if the base type code is numeric
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                // Decimal counts as integral here, so a decimal value goes to an Int64 port rather
                // than a double port.
                case TypeCode.Decimal:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A helper method to determine if a given type descriptor is a primitive floating
        /// point type.  If so, it can be the target of a double port.
        /// </summary>
        /// <param name="type">The supposed floating point type</param>
        /// <returns>If the type is a primitive floating point type</returns>
        private static bool IsFloatingPoint(Type type)
        {
            // Now just determine if the base type code is floating point
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Single:
                case TypeCode.Double:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A helper method to determine if a given type descriptor is a primitive boolean
        /// type.  If so, it can be the target of a boolean port.
        /// </summary>
        /// <param name="type">The supposed boolean type</param>
        /// <returns>If the type is a primitive boolean</returns>
        private static bool IsBool(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A helper method to determine if a given type descriptor is based on either
        /// the temperature class or the sensor value class.
        /// </summary>
        /// <param name="type">The type to compare with</param>
        /// <returns>If the type is a temperature or sensor value type</returns>
        private static bool IsSensorValue(Type type)
        {
            // Matches subclasses too, so any type derived from either class also gets a double
            // port.
            return typeof(ENetTemperature).IsAssignableFrom(type) || typeof(ENetECubeSensorValue).IsAssignableFrom(type);
        }
    }
}

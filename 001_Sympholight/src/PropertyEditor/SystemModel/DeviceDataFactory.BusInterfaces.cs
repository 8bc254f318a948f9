/*
 * Builds the property-grid entries for the settings of bus interfaces and system devices: serial
 * ports, Modbus (generic, TCP and RTU), relay outputs, analog inputs and two kinds of Sympl node,
 * plus SymplTrace login data. Each method returns early when its list (and, for most, its
 * interface or device) is null, then appends entries to the caller's list through
 * AddGenericDataForInterfaceOfDevice. The call order is the order in which entries land in the
 * list. The generic Modbus method adds a configuration picker filled from _modbusManager, and the
 * relay method numbers its per-load entries by walking the interface's attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.DetailEditors;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ActiproSoftware.Windows.Extensions;
using Torverex.Base.Data;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Serial.Local;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.Relay.Topology;
using Torverex.Devices.Interfaces.AnalogIo.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.Modbus.Configs;
using Sympholight.Commands;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;
using Sympholight.PropertyEditor.RdmModel.Converter;
using Sympholight.Properties;
using SympholightCore.Modbus;

namespace Sympholight.PropertyEditor.SystemModel {
    public partial class DeviceDataFactory : SpecificTypeDataFactory {
        /// <summary>
        /// Adds eleven serial settings in a fixed order, from the active flag to XON/XOFF. The
        /// caller's enableableAttributeIdentifier goes in the argument slot where the other methods
        /// pass a group heading such as Localized.Get_ModbusInterface.
        /// </summary>
        private void AddSerialDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties, string enableableAttributeIdentifier) {
            if (busInterface is null || properties is null) {
                return;
            }

            // IsEnabled to all serial bus interfaces
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeActive, Localized.Get_IsActive, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeActive.Description, null, false, true);
            // The port choices are read from the serial port names once, when this entry is built.
            // Ports that appear afterwards are not offered until the entries are built again.
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributePort, Localized.Get_Port, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributePort.Description, new StringCollectionConverter(LocalSerialPortType.GetSerialPortNames()), false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeBaudrate, Localized.Get_Baudrate, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeBaudrate.Description, new EnumValueToStringConverter<SerialBaudrate>(), false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeDatabits, Localized.Get_Databits, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeDatabits.Description, new EnumValueToStringConverter<SerialDataBits>(), false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeParity, Localized.Get_Parity, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeParity.Description, new EnumToStringConverter<SerialParity>(), false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeStopbits, Localized.Get_Stopbits, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeStopbits.Description, new EnumToStringConverter<SerialStopBits>(), false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeReadTimeout, Localized.Get_ReadTimeout, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeReadTimeout.Description, null, false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeWriteTimeout, Localized.Get_WriteTimeout, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeWriteTimeout.Description, null, false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeDtrEnable, Localized.Get_DtrEnable, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeDtrEnable.Description, null, false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeRtsMode, Localized.Get_RtsMode, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeRtsMode.Description, new EnumToStringConverter<SerialRtsMode>(), false, true);
            AddGenericDataForInterfaceOfDevice(SerialBusInterfaceAttributes.AttributeXonXoff, Localized.Get_XonXoff, busInterface, enableableAttributeIdentifier, properties, SerialBusInterfaceAttributes.AttributeXonXoff.Description, null, false, true);
        }

        /// <summary>
        /// Adds the Modbus active flag and, when possible, a picker that binds the interface to one
        /// of the Modbus device configurations known to _modbusManager.
        /// </summary>
        private void AddModbusDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties) {
            if (busInterface is null || properties is null) {
                return;
            }


            AddGenericDataForInterfaceOfDevice(ModbusBusGenericInterface.AttributeActive, Localized.Get_IsActive, busInterface, Localized.Get_ModbusInterface, properties, Localized.Get_ModbusActiveDescription, null, false, true);
            // The config-id attribute accessor is inspected by reflection. The picker edits its
            // ConfigId property, not the accessor as a whole.
            var modbusConfigAccessor = busInterface.GetAttribute(ModbusBusGenericInterface.AttributeConfigId);
            // The search is case-sensitive (ignoreCase is false), so the property must be named
            // exactly "ConfigId".
            var modbusConfigId = TypeDescriptor.GetProperties(modbusConfigAccessor).Find("ConfigId", false);
            // When no such property exists, no picker is added. The active-flag entry added above
            // stays in the list either way.
            if (modbusConfigId != null) {
                var modbusDeviceConfigs = _modbusManager.DeviceConfigs;
                // The list always starts with a "None" entry holding Guid.Empty, so choosing it
                // clears the binding.
                var modbusConfigs = new List<GuidDescriptionPair> { new GuidDescriptionPair(Guid.Empty, Localized.Get_None) { DoCompareOnlyValue = false }, };
                foreach (var deviceConfig in modbusDeviceConfigs) {
                    // Configurations whose Id is Guid.Empty are skipped so they cannot clash with
                    // the "None" entry. For example, configs with Ids {Empty, A, B} give the
                    // choices None, A, B, in the manager's order.
                    if (deviceConfig.Id != Guid.Empty) {
                        modbusConfigs.Add(new GuidDescriptionPair(deviceConfig.Id, deviceConfig.DisplayName) { DoCompareOnlyValue = false });
                    }
                }

                // The picker is appended after the active flag and uses the same Modbus heading.
                // Its display name and description are fixed English text, not localized.
                properties.Add(GuidDescriptionPairDataAccessor.Create(modbusConfigAccessor, modbusConfigId, Localized.Get_ModbusInterface, _commandManager, "Modbus configuration", modbusConfigs, "Select the configuration"));
            }
        }

        /// <summary>
        /// Adds the TCP-specific Modbus settings, the remote slave's address and port, under the
        /// same Modbus heading as the generic entries. The address is edited as text through
        /// IpAddressToStringConverter.
        /// </summary>
        private void AddModbusTcpDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties) {
            if (busInterface is null || properties is null) {
                return;
            }

            AddGenericDataForInterfaceOfDevice(ModbusBusTcpInterface.AttributeIp, "IP-Address", busInterface, Localized.Get_ModbusInterface, properties, "Address of the remote Modbus slave", new IpAddressToStringConverter(), false, true);
            AddGenericDataForInterfaceOfDevice(ModbusBusTcpInterface.AttributePort, "Port", busInterface, Localized.Get_ModbusInterface, properties, "Port at which the remote Modbus slave listen", null, false, true);
        }

        /// <summary>
        /// Adds the single RTU-specific Modbus setting, the bus ID of the remote slave, under the
        /// Modbus heading.
        /// </summary>
        private void AddModbusRtuDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties) {
            if (busInterface is null || properties is null) {
                return;
            }

            AddGenericDataForInterfaceOfDevice(ModbusBusSerialInterface.AttributeBusId, "Bus-ID", busInterface, Localized.Get_ModbusInterface, properties, "Bus-ID of the remote Modbus slave", new ByteConverter(), false, true);
        }

        /// <summary>
        /// Adds username and password entries for a SymplTrace system device. Each uses its
        /// attribute's Identifier as display name and its Description as help text, under the
        /// basic-properties heading.
        /// </summary>
        private void AddSymplTraceDataForSystemDevice(ISystemDevice systemDevice, List<IPropertyDataAccessor> properties) {
            if (systemDevice is null || properties is null) {
                return;
            }

            AddGenericDataForInterfaceOfDevice(SymplTraceDeviceTypes.AttributeUsername, SymplTraceDeviceTypes.AttributeUsername.Identifier, systemDevice, Localized.Get_BasicProperties, properties, SymplTraceDeviceTypes.AttributeUsername.Description, null, false, true);
            AddGenericDataForInterfaceOfDevice(SymplTraceDeviceTypes.AttributePassword, SymplTraceDeviceTypes.AttributePassword.Identifier, systemDevice, Localized.Get_BasicProperties, properties, SymplTraceDeviceTypes.AttributePassword.Description, null, false, true);
        }

        /// <summary>
        /// Only the list is checked here; systemDevice is passed on as given. Nine entries use the
        /// short overload with no display name or converter. All ten go under the
        /// DALI-configuration heading.
        /// </summary>
        private void AddGenericDataForSymplProNode(ISystemDevice systemDevice, List<IPropertyDataAccessor> properties) {
            if (properties is null) {
                return;
            }

            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeStartupBehavior, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeOfflineBehavior, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeMinFrameDistance, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeBreakLength, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeMabLength, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeRdmBreakLength, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeRdmMabLength, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeRdmPacketSpacing, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeRdmDiscTimeout, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            // The DMX baud rate is the only entry in this group with an explicit display name and
            // an enum converter, so it is shown by its SymplDmxBaudrate value text.
            AddGenericDataForInterfaceOfDevice(SymplProNodeTypes.AttributeDmxBaudrate, SymplProNodeTypes.AttributeDmxBaudrate.Identifier, systemDevice, Localized.Get_DaliConfiguration, properties, SymplProNodeTypes.AttributeDmxBaudrate.Description, new EnumValueToStringConverter<SymplDmxBaudrate>(), false, true);
        }

        /// <summary>
        /// Adds the two DALI bus-power settings of a Sympl node. Like the SymplPro method, it
        /// checks only the list for null.
        /// </summary>
        private void AddGenericDataForSymplNode(ISystemDevice systemDevice, List<IPropertyDataAccessor> properties) {
            if (properties is null) {
                return;
            }

            AddGenericDataForInterfaceOfDevice(SymplNodeDaliTypes.AttributeBusPowerOnStartMode, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
            AddGenericDataForInterfaceOfDevice(SymplNodeDaliTypes.AttributeBusPowerOffTimeout, systemDevice, Localized.Get_DaliConfiguration, properties, null, false);
        }

        /// <summary>
        /// Adds the relay's initialize-on-load flag, then one entry for each boolean attribute
        /// whose identifier starts with "DefaultByLoad(".
        /// </summary>
        private void AddRelayDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties) {
            if (busInterface is null || properties is null) {
                return;
            }

            AddGenericDataForInterfaceOfDevice(RelayBusInterface.AttributeInitializeOnLoad, RelayBusInterface.AttributeInitializeOnLoad.Identifier, busInterface, Localized.Get_RelaisInterface, properties, RelayBusInterface.AttributeInitializeOnLoad.Description, null, false, true);
            // This is false when the attribute is missing or its value cannot be read, and
            // otherwise equals the stored flag. It is read once, so the per-load entries use the
            // value current at build time.
            var initializeOnLoad = busInterface.TryGetAttributeValue(RelayBusInterface.AttributeInitializeOnLoad, out var initializeOnLoadValue) && initializeOnLoadValue;

            // The label numbering starts at 1 and counts only matching attributes, so it follows
            // attribute order, not any number inside the identifier. With attributes
            // [InitializeOnLoad, DefaultByLoad(a), X, DefaultByLoad(b)], the labels are "Default
            // by load 1" and "Default by load 2".
            var channel = 1;
            for (var i = 0; i < busInterface.Attributes.Count; i++) {
                // Both conditions must hold: the accessor must be typed bool, and the prefix test
                // is ordinal, so it is case-sensitive and culture-independent.
                if (busInterface.Attributes[i] is IAttributeAccessor<bool> attributeAccessor && attributeAccessor.Descriptor.Identifier.StartsWith("DefaultByLoad(", StringComparison.Ordinal)) {
                    // Each load entry has an empty description. In the argument position where
                    // every other call here passes false, it passes the initialize-on-load flag
                    // read above.
                    AddGenericDataForInterfaceOfDevice(attributeAccessor.Descriptor, string.Format("Default by load {0}", channel), busInterface, Localized.Get_RelaisInterface, properties, "", null, initializeOnLoad == true, true);
                    channel += 1;
                }
            }
        }

        /// <summary>
        /// Adds the low threshold, high threshold and event delta of one analog input. The order
        /// argument only numbers the group heading, so inputs with different order values appear in
        /// separate groups.
        /// </summary>
        private void AddAnalogInputDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties, int order) {
            if (busInterface is null || properties is null) {
                return;
            }
            // The heading is Localized.Get_DisplayNameIo formatted with the input label and order.
            // The descriptions come from the ENet2 first-input properties for every order value.
            AddGenericDataForInterfaceOfDevice(AnalogInputBusInterface.AttributeThresholdLow, busInterface, string.Format(Localized.Get_DisplayNameIo, Localized.Get_Input, order), properties, ENet2DeviceConfigurationSymplInputProperties.ThresholdOff1Property.Description, false);
            AddGenericDataForInterfaceOfDevice(AnalogInputBusInterface.AttributeThresholdHigh, busInterface, string.Format(Localized.Get_DisplayNameIo, Localized.Get_Input, order), properties, ENet2DeviceConfigurationSymplInputProperties.ThresholdOn1Property.Description, false);
            AddGenericDataForInterfaceOfDevice(AnalogInputBusInterface.AttributeEventDelta, busInterface, string.Format(Localized.Get_DisplayNameIo, Localized.Get_Input, order), properties, ENet2DeviceConfigurationSymplInputProperties.EventDelta1Property.Description, false);
        }
    }
}

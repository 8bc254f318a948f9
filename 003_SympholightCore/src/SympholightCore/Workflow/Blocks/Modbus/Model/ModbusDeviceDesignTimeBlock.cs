using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices.Values;
using SympholightCore.Modbus;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Properties;

namespace SympholightCore.Workflow.Blocks.Modbus.Model
{
    /// <summary>
    /// The DT model of the ModbusDeviceBlock.
    /// </summary>
    public sealed class ModbusDeviceDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Owned by the caller; the block only reads devices and configs from it and never disposes
        /// it.
        /// </summary>
        private readonly ExternalModbusManager _modbusManager;
        /// <summary>
        /// Stays false for the whole constructor, so property changes made while building the block
        /// do not rerun the port update in OnPropertyChanged.
        /// </summary>
        private readonly bool _initialized;
        private ExternalModbusDevice _currentModbusDevice;
        private ModbusDeviceBlockValueSetupList _modbusValueSetups;
        /// <summary>
        /// Config id the current ports were built from; a later DeviceConfigId change on the device
        /// that differs from it triggers the update warning.
        /// </summary>
        private Guid _lastDeviceConfigId;

        /// <summary>
        /// Identifiers that had active input ports after the last port update; compared with the
        /// setup list to find added and dropped ports.
        /// </summary>
        private HashSet<string> _activeModbusInputValueIdentifiers = new HashSet<string>();
        private HashSet<string> _activeModbusOutputValueIdentifiers = new HashSet<string>();

        /// <summary>
        /// Ctor for design time ModbusDeviceBlock.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="targetId"></param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="tabView"></param>
        /// <param name="blockId"></param>
        /// <param name="scheduleMode"></param>
        /// <param name="scheduleInstance"></param>
        /// <param name="connectorNameMinWidth"></param>
        /// <param name="extModbusManager"></param>
        public ModbusDeviceDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, double connectorNameMinWidth, ExternalModbusManager extModbusManager)
            : base(owner, ModbusDeviceBlock.Type, targetId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, connectorNameMinWidth)
        {
            // Must be false before SetPropertyValue runs below, because OnPropertyChanged checks
            // it to skip its own port rebuilding.
            _initialized = false;
            _modbusManager = extModbusManager;
            _currentModbusDevice = null;
            _lastDeviceConfigId = Guid.Empty;

            // parse device id of target
            Guid.TryParse(targetId, out var targetGuid);

            // HasDefinedPorts is set to true after the first build, so a loaded block keeps its
            // stored setups instead of being reset to the device defaults.
            bool usePredefinedPorts = GetPropertyValue<bool, bool>(ModbusDeviceBlock.HasDefinedPorts);
            if (usePredefinedPorts)
            {
                // Load existing valeu setup
                _modbusValueSetups = GetPropertyValue<ModbusDeviceBlockValueSetupList, ModbusDeviceBlockValueSetupList>(ModbusDeviceBlock.ModbusValueSetups);
            }
            else
            {
                // If this is a new block or previous loaded block, initialize the value setups with default ModbusDeviceConfig
                _modbusValueSetups = ModbusDeviceBlockValueSetupList.FromDeviceConfig(GetCurrentModbusDeviceConfig());
                // update Active values based on default value group
                UpdateActiveValueSetupFromDefaultValueGroup();
                // Storing the new setups does not rebuild ports here because _initialized is still
                // false; the explicit update below does that.
                SetPropertyValue(ModbusDeviceBlock.ModbusValueSetups, _modbusValueSetups);
            }

            // Explicit set to TRUE to lock further attempt to uodate Value Setups
            SetPropertyValue(ModbusDeviceBlock.HasDefinedPorts, true);

            // Force update IO port based ModbusValueSetups
            UpdatePortsFromModbusValueSetups();

            // store current modbus device
            UpdateCurrentModbusDevice(targetGuid);

            // From here on, property changes rebuild ports and a TargetId change resets the setups
            // to the new device's defaults.
            _initialized = true;
        }

        /// <summary>
        /// Gets the IModbusDeviceConfig of the target ModbusDevice.
        /// </summary>
        /// <returns>If the target ModbusDevice exists, it's IModbusDeviceConfig. Otherwise NULL.</returns>
        public Torverex.Modbus.Configs.IDeviceConfig GetCurrentModbusDeviceConfig()
        {
            // A target id that is not a Guid means no device, so callers get null and must handle
            // a missing config.
            if (!Guid.TryParse(TargetId, out var deviceId))
            {
                return null;
            }

            var modbusDevice = _modbusManager.ModbusManager.ModbusDevices.GetDeviceById(deviceId);
            if (modbusDevice == null)
            {
                return null;
            }

            // Can still be null if the device points to a config id the manager does not know.
            return _modbusManager.ModbusManager.DeviceConfigs.GetDeviceConfigById(modbusDevice.DeviceConfigId);
        }

        /// <summary>
        /// Gets the target Modbus device.
        /// </summary>
        /// <returns></returns>
        public Torverex.Modbus.Devices.IModbusDevice GetCurrentModbusDevice()
        {
            if (!Guid.TryParse(TargetId, out var deviceId))
            {
                return null;
            }

            return _modbusManager.ModbusManager.ModbusDevices.GetDeviceById(deviceId);
        }

        /// <summary>
        /// Translates a ModbusValueType to a .NET data type.
        /// </summary>
        /// <param name="valueType"></param>
        /// <param name="useScaledFactor"></param>
        /// <returns></returns>
        public static Type GetValueTypeFromModbus(ModbusValueType valueType, bool useScaledFactor)
        {
            // Scaled values always become double, whatever the raw Modbus type is.
            if (useScaledFactor == false)
            {
                switch (valueType)
                {
                    case ModbusValueType.Boolean:
                        return typeof(bool);

                    case ModbusValueType.SByte:
                    case ModbusValueType.Byte:
                    case ModbusValueType.Short:
                    case ModbusValueType.UShort:
                        // This mapping must match CreateDataPortDescriptor; if they differ,
                        // UpdatePortsFromModbusValueSetups sees a type mismatch every time and
                        // rebuilds the port.
                        return typeof(long); // As 32 Bit can carry 16 Bit values, but further type converting in DT Model could cause Conntector overloading!

                    case ModbusValueType.Float:
                        return typeof(double);
                }
            }

            // Types not listed, including any scaled value, fall back to double.
            return typeof(double);
        }

        /// <summary>
        /// Event Handler to clean up device handlers.
        /// </summary>
        protected override void OnDestroy()
        {
            // clean up current modbus device
            UpdateCurrentModbusDevice(Guid.Empty);
            // The device handler is removed first, so a destroyed block no longer receives device
            // changes.
            base.OnDestroy();
        }

        /// <summary>
        /// Update logic of Ports, if the block property changed.
        /// </summary>
        /// <param name="property"></param>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Changes made during construction are ignored; the constructor updates the ports once
            // by itself.
            if (!_initialized)
            {
                return;
            }

            // Edited setups are read back from the property so the ports follow what the user
            // changed.
            if (property.Descriptor == ModbusDeviceBlock.ModbusValueSetups)
            {
                // grab current set 
                _modbusValueSetups = GetPropertyValue<ModbusDeviceBlockValueSetupList, ModbusDeviceBlockValueSetupList>(ModbusDeviceBlock.ModbusValueSetups);

                UpdatePortsFromModbusValueSetups();
            }
            else if (property.Descriptor == ScriptingBlockPropertyManager.TargetId)
            {
                // A non-Guid target is ignored, so the old device, setups and ports stay as they
                // were.
                var targetbyGuid = Guid.TryParse(TargetId, out var targetGuid);
                if (targetbyGuid)
                {
                    UpdateCurrentModbusDevice(targetGuid);
                    // A new target throws away all earlier setups and rebuilds them from the new
                    // device's config.
                    _modbusValueSetups = ModbusDeviceBlockValueSetupList.FromDeviceConfig(GetCurrentModbusDeviceConfig());
                    UpdateActiveValueSetupFromDefaultValueGroup();
                    // While _initialized is true this raises OnPropertyChanged again and rebuilds
                    // the ports there, so the explicit update below runs the same work a second
                    // time.
                    SetPropertyValue(ModbusDeviceBlock.ModbusValueSetups, _modbusValueSetups);
                    UpdatePortsFromModbusValueSetups();
                }
            }
        }

        /// <summary>
        /// Makes exactly the values in the config's default group active. Does nothing when there
        /// is no config or no default group.
        /// </summary>
        private void UpdateActiveValueSetupFromDefaultValueGroup()
        {
            var currentConfig = GetCurrentModbusDeviceConfig();

            if (currentConfig == null)
            {
                return;
            }

            var valueGroup = currentConfig.ValueConfigs.Groups.GetDefaultGroup();

            if (valueGroup == null)
            {
                return;
            }

            foreach (var modbusValueSetup in _modbusValueSetups)
            {
                if (modbusValueSetup == null)
                {
                    continue;
                }

                // The same flag is used for input and output, but only for a direction the value
                // supports.
                var flag = valueGroup.IsValueIdentifierInGroup(modbusValueSetup.Identifier);

                // update active values configured in the default value group
                if (modbusValueSetup.IsInputAvailable)
                {
                    modbusValueSetup.IsInputActive = flag;
                }

                if (modbusValueSetup.IsOutputAvailable)
                {
                    modbusValueSetup.IsOutputActive = flag;
                }
            }
        }

        /// <summary>
        /// Returns a HashSet of active input value Identifiers.
        /// </summary>
        /// <param name="modbusValueSetups"></param>
        /// <returns></returns>
        private static HashSet<string> GetSetupActiveInputValueIdentifiers(ModbusDeviceBlockValueSetupList modbusValueSetups)
        {
            var result = new HashSet<string>();

            if (modbusValueSetups == null)
            {
                return result;
            }

            for (var i = 0; i < modbusValueSetups.Count; i++)
            {
                var modbusValueSetup = modbusValueSetups[i];
                // A value counts only when it is both active and available, so an active flag left
                // on a direction the value lacks does not create a port.
                if (modbusValueSetup != null && modbusValueSetup.IsInputActive && modbusValueSetup.IsInputAvailable)
                {
                    result.Add(modbusValueSetup.Identifier);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a HashSet of active output value Identifiers.
        /// </summary>
        /// <param name="modbusValueSetups"></param>
        /// <returns></returns>
        private static HashSet<string> GetSetupActiveOutputValueIdentifiers(ModbusDeviceBlockValueSetupList modbusValueSetups)
        {
            var result = new HashSet<string>();

            if (modbusValueSetups == null)
            {
                return result;
            }

            for (var i = 0; i < modbusValueSetups.Count; i++)
            {
                var modbusValueSetup = modbusValueSetups[i];
                if (modbusValueSetup != null && modbusValueSetup.IsOutputActive && modbusValueSetup.IsOutputAvailable)
                {
                    result.Add(modbusValueSetup.Identifier);
                }
            }

            return result;
        }

        /// <summary>
        /// Updates I/O ports according to the ModbusValueSetups.
        /// </summary>
        private void UpdatePortsFromModbusValueSetups()
        {
            // With an unknown or missing device the ports are left unchanged, and so are the
            // active identifier sets.
            if (!Guid.TryParse(TargetId, out var deviceId))
            {
                return;
            }

            var currentModbusDevice = _modbusManager.ModbusManager.ModbusDevices.GetDeviceById(deviceId);
            if (currentModbusDevice == null)
            {
                return;
            }

            var moveInputIdentifiers = new HashSet<string>();
            var moveOutputIdentifiers = new HashSet<string>();

            var portsToUpdateDataType = new List<IDesignTimePort>();

            // Get all input and output ports where data type of device value and the DT port doesn't match
            foreach (var modbusValueSetup in _modbusValueSetups)
            {
                // When a value is both input and output active, only the input port name is
                // checked for a type change here.
                var portName = modbusValueSetup.IsInputActive
                    ? ModbusDeviceBlock.InputPortIdentifierPrefix + modbusValueSetup.Identifier
                    : modbusValueSetup.IsOutputActive
                        ? ModbusDeviceBlock.OutputPortIdentifierPrefix + modbusValueSetup.Identifier
                        : null;

                if (string.IsNullOrEmpty(portName))
                {
                    continue;
                }

                var dataPort = (DesignTimeDataPort)GetPort(portName);
                if (dataPort == null)
                {
                    continue;
                }

                // find value by model id for port name
                var modbusValue = currentModbusDevice.ModbusValues.GetValueByIdentifier(modbusValueSetup.Identifier);
                if (modbusValue == null)
                {
                    continue;
                }

                // set a new proper display name
                dataPort.DisplayName = GetPortDisplayName(modbusValueSetup.Identifier,
                    modbusValueSetup.UseScaledValue ? modbusValue.ValueConfig.ScaledUnit : modbusValue.ValueConfig.Unit);

                // get current DT data type and device data type
                var currentDataType = dataPort.CurrentDataType.DesignTimeValueType;
                // Example: a UShort value with UseScaledValue on maps to double, so an existing
                // long port no longer matches and is rebuilt.
                var newDataType = GetValueTypeFromModbus(modbusValue.ValueConfig.ValueType, modbusValueSetup.UseScaledValue);

                if (newDataType != currentDataType)
                {
                    // The port is removed and later recreated with the new type; its connectors
                    // are not carried over to the new port.
                    portsToUpdateDataType.Add(dataPort);

                    if (modbusValueSetup.IsInputActive)
                    {
                        moveInputIdentifiers.Add(modbusValueSetup.Identifier);
                    }

                    if (modbusValueSetup.IsOutputActive)
                    {
                        moveOutputIdentifiers.Add(modbusValueSetup.Identifier);
                    }
                }
            }

            // Ports with a changed type are removed before the active sets are compared, so
            // recreating them cannot collide with the old ports.
            RemovePorts(portsToUpdateDataType);

            // store config id of the current device
            _lastDeviceConfigId = currentModbusDevice.DeviceConfigId;

            // update I/O ports based on ModbusValues, without opportunity to change datatype and reconnect connectors.
            var oldInputIds = _activeModbusInputValueIdentifiers;
            // After FindMissingPorts this set holds the type-changed ids plus ids that were active
            // before but not now. These are the ports that get removed.
            var newInputIds = new HashSet<string>(moveInputIdentifiers);
            // Example: old {A,B}, active {B,C}, type change on B. Then move = {B,C} to create and
            // new = {B,A} to remove.
            var activeInputIds = GetSetupActiveInputValueIdentifiers(_modbusValueSetups);
            FindMissingPorts(ref activeInputIds, ref oldInputIds, ref moveInputIdentifiers, ref newInputIds);
            // Has to be replaced only after FindMissingPorts, which compares against the previous
            // set.
            _activeModbusInputValueIdentifiers = activeInputIds;

            // update I/O ports based on ModbusValues, without opportunity to change datatype and reconnect connectors.
            UpdateInputValuePorts(currentModbusDevice, newInputIds, moveInputIdentifiers);

            var oldOutputIds = _activeModbusOutputValueIdentifiers;
            var newOutputIds = new HashSet<string>(moveOutputIdentifiers);
            var activeOutputIds = GetSetupActiveOutputValueIdentifiers(_modbusValueSetups);
            FindMissingPorts(ref activeOutputIds, ref oldOutputIds, ref moveOutputIdentifiers, ref newOutputIds);
            _activeModbusOutputValueIdentifiers = activeOutputIds;

            // update I/O ports based on ModbusValues, without opportunity to change datatype and reconnect connectors.
            UpdateOutputValuePorts(currentModbusDevice, newOutputIds, moveOutputIdentifiers);

            // sort ports by Identifier
            SortPortsByIdentifier();
        }

        /// <summary>
        /// Selects, updates or clears target ModbusDevice.
        /// </summary>
        /// <param name="modbusDeviceId"></param>
        private void UpdateCurrentModbusDevice(Guid modbusDeviceId)
        {
            if (_currentModbusDevice != null)
            {
                // The handler is detached before the device is replaced, so an old device cannot
                // keep this block alive or keep sending it warnings.
                _currentModbusDevice.PropertyChanged -= OnCurrentModbusDeviceChanged;
                _currentModbusDevice = null;
            }

            // Passing Guid.Empty, as OnDestroy does, is used to clear the device; the handler is
            // only attached when a device is found.
            _currentModbusDevice = _modbusManager.GetModbusDevice(modbusDeviceId);
            if (_currentModbusDevice != null)
            {
                _lastDeviceConfigId = _currentModbusDevice.DeviceConfigId;
                _currentModbusDevice.PropertyChanged += OnCurrentModbusDeviceChanged;
            }
        }

        /// <summary>
        /// If used and change of ModbusDevice is invalid, show a warning notification.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentModbusDeviceChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a config change that differs from the one the ports were built from gives a
            // warning; the ports themselves are not changed here.
            if (sender is ExternalModbusDevice device && e.PropertyName == nameof(ExternalModbusDevice.DeviceConfigId) && device.DeviceConfigId != _lastDeviceConfigId)
            {
                _notifier.Warn($"{Strings.CouldNotFindDesignTimeBlock}: {TargetDisplayName}, {Strings.InfoBlockWarningUpdateNeeded}");
            }
        }

        /// <summary>
        /// Finds new and missing port identifiers.
        /// </summary>
        /// <param name="active"></param>
        /// <param name="old"></param>
        /// <param name="newIdentifiers"></param>
        /// <param name="missing"></param>
        private static void FindMissingPorts(ref HashSet<string> active, ref HashSet<string> old, ref HashSet<string> newIdentifiers, ref HashSet<string> missing)
        {
            // Ids that are active now but were not before are added to newIdentifiers, which here
            // is the set of ports to create.
            foreach (var next in active)
            {
                if (!old.Contains(next))
                {
                    newIdentifiers.Add(next);
                }
            }

            // Ids that were active before but are not now are added to missing, which here is the
            // set of ports to remove.
            foreach (var old1 in old)
            {
                if (!active.Contains(old1))
                {
                    missing.Add(old1);
                }
            }
        }

        /// <summary>
        /// Updates designtime ports for input modbus values.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="newValueInputIdentifiers"></param>
        /// <param name="updateValueInputIdentifiers"></param>
        private void UpdateInputValuePorts(Torverex.Modbus.Devices.IModbusDevice target, HashSet<string> newValueInputIdentifiers, HashSet<string> updateValueInputIdentifiers)
        {
            var removePorts = new List<IDesignTimePort>();

            foreach (var port in newValueInputIdentifiers)
            {
                var portId = ModbusDeviceBlock.InputPortIdentifierPrefix + port;

                for (var portIdx = 0; portIdx < Ports.Count; portIdx++)
                {
                    var p = Ports[portIdx];
                    // Only ports matching both the direction and the full prefixed identifier are
                    // removed, so an output port with the same value id is kept.
                    if (p.Direction == PortDirection.In && p.Identifier == portId)
                    {
                        removePorts.Add(p);
                    }
                }
            }

            // Remove outdated and new ports
            RemovePorts(removePorts);

            // Recreate removed and create new ports
            var portDescriptors = new List<IPortDescriptor>();
            foreach (var modbusValueId in updateValueInputIdentifiers)
            {
                var modbusValue = target.ModbusValues.GetValueByIdentifier(modbusValueId);
                if (modbusValue == null)
                {
                    continue;
                }

                var setup = _modbusValueSetups.GetByIdentifier(modbusValueId);
                if (setup == null)
                {
                    continue;
                }

                var portDescriptionExt = GetPortDisplayName(modbusValueId, setup.UseScaledValue ? modbusValue.ValueConfig.ScaledUnit : modbusValue.ValueConfig.Unit);

                var createdPort = CreateDataPortDescriptor(ModbusDeviceBlock.InputPortIdentifierPrefix + modbusValueId,
                    portDescriptionExt, ModbusDeviceBlock.InputPortDisplayNamePrefix + modbusValueId,
                    modbusValue.ValueConfig.ValueType, setup.UseScaledValue,
                    PortDirection.In, AllowedPortModes.Passive);

                // Null means a value type with no mapping; no port is created for it.
                if (createdPort != null)
                {
                    // Input ports are passive and keep no queue of incoming values.
                    createdPort.AddAttributes(new PortInputValuesUnqueuedAttribute());
                    portDescriptors.Add(createdPort);
                }
            }

            // Add new ports
            AddPorts(CreateDesignTimePorts(portDescriptors));
        }

        /// <summary>
        /// Example: id "Temp" with unit "°C" gives "Temp [°C]"; with an empty unit it gives just
        /// "Temp".
        /// </summary>
        private static string GetPortDisplayName(string portId, string unit)
        {
            if (!string.IsNullOrEmpty(unit))
            {
                return $"{portId} [{unit}]";
            }

            return portId;
        }

        /// <summary>
        /// Updates designtime ports for output modbus values.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="newValueOutputIdentifiers"></param>
        /// <param name="updateValueOutputIdentifiers"></param>
        private void UpdateOutputValuePorts(Torverex.Modbus.Devices.IModbusDevice target, HashSet<string> newValueOutputIdentifiers, HashSet<string> updateValueOutputIdentifiers)
        {
            var removePorts = new List<IDesignTimePort>();

            foreach (var port in newValueOutputIdentifiers)
            {
                var portId = ModbusDeviceBlock.OutputPortIdentifierPrefix + port;

                for (var portIdx = 0; portIdx < Ports.Count; portIdx++)
                {
                    var p = Ports[portIdx];
                    if (p.Direction == PortDirection.Out && p.Identifier == portId)
                    {
                        removePorts.Add(p);
                    }
                }
            }

            // Remove outdated and new ports
            RemovePorts(removePorts);

            // Recreate removed and create new ports
            var portDescriptors = new List<IPortDescriptor>();
            foreach (var modbusValueId in updateValueOutputIdentifiers)
            {
                var modbusValue = target.ModbusValues.GetValueByIdentifier(modbusValueId);
                if (modbusValue == null)
                {
                    continue;
                }

                var setup = _modbusValueSetups.GetByIdentifier(modbusValueId);
                if (setup == null)
                {
                    continue;
                }


                var portDescriptionExt = GetPortDisplayName(modbusValueId, setup.UseScaledValue ? modbusValue.ValueConfig.ScaledUnit : modbusValue.ValueConfig.Unit);

                var createdPort = CreateDataPortDescriptor(ModbusDeviceBlock.OutputPortIdentifierPrefix + modbusValueId,
                    portDescriptionExt, ModbusDeviceBlock.OutputPortDisplayNamePrefix + modbusValueId,
                    modbusValue.ValueConfig.ValueType, setup.UseScaledValue,
                    PortDirection.Out, AllowedPortModes.Both);

                if (createdPort != null)
                {
                    portDescriptors.Add(createdPort);
                }
            }

            // Add new ports
            AddPorts(CreateDesignTimePorts(portDescriptors));
        }

        /// <summary>
        /// Creates a Port property descriptors based on a DT data type and the port name ist prefixed with given category.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="displayName"></param>
        /// <param name="fullName"></param>
        /// <param name="valueType"></param>
        /// <param name="useValueFactor"></param>
        /// <param name="direction"></param>
        /// <param name="modes"></param>
        /// <returns>PropertyDescriptor</returns>
        private static DataPortDescriptor CreateDataPortDescriptor(string name, string displayName, string fullName, ModbusValueType valueType, bool useValueFactor, PortDirection direction, AllowedPortModes modes)
        {
            // The raw type is ignored when scaling is on; this must match GetValueTypeFromModbus.
            if (useValueFactor)
            {
                return new DoublePortDescriptor(name, displayName, direction, modes, fullName, 1, 1);
            }

            switch (valueType)
            {
                case ModbusValueType.Boolean:
                    return new BoolPortDescriptor(name, displayName, direction, modes, fullName, 1, 1);

                case ModbusValueType.SByte:
                case ModbusValueType.Byte:
                case ModbusValueType.Short:
                case ModbusValueType.UShort:
                    return new Int64PortDescriptor(name, displayName, direction, modes, fullName, 1, 1);

                case ModbusValueType.Float:
                    return new DoublePortDescriptor(name, displayName, direction, modes, fullName, 1, 1);
            }

            return null;
        }
    }
}

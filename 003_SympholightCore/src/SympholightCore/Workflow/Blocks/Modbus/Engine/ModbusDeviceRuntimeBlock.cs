/*
 * Connects a workflow block to an external Modbus device that is looked up by the GUID in the
 * block's target id, and moves values in both directions. Data ports whose identifier starts with
 * the input prefix write their current value into the device value of the same identifier, either
 * as a raw value or as a scaled value. Readable device values are written to the output-prefixed
 * ports at startup, when the device is attached, and on each change event.
 * UpdateModbusDeviceByIdentifier handles attaching and detaching, including every event
 * subscription. It runs from the constructor, on target id change and on destroy. _lockObj guards
 * the current device reference and the scaled-usage map.
 */
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices;
using Torverex.Modbus.Devices.Values;
using SympholightCore.Modbus;
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Modbus.Engine
{
    public class ModbusDeviceRuntimeBlock : RuntimeBlock
    {
        /// <summary>
        /// Guards _currentExtModbusDevice and _activeValuesScaledUsage. C# lock is reentrant, so
        /// nested locking from UpdateModbusDeviceByIdentifier into UpdateAllOutgoingExternalValues
        /// does not deadlock.
        /// </summary>
        private readonly object _lockObj = new object();
        private readonly ExternalModbusManager _extModbusManager;

        /// <summary>
        /// The manager's wrapper for the attached device. Its inner ModbusDevice can be swapped,
        /// which is why the assign and unassign events are tracked.
        /// </summary>
        private ExternalModbusDevice _currentExtModbusDevice;
        private Guid _extModbusDeviceIdent;

        /// <summary>
        /// Identifiers of all active values with the current state to work with scaled or converted values instead of internal device values
        /// </summary>
        private readonly Dictionary<string, bool> _activeValuesScaledUsage = new Dictionary<string, bool>();

        public ModbusDeviceRuntimeBlock(
            RuntimeWorkflowModel owner,
            INotifyInitialized notifyInitialized,
            ExternalModbusManager extModbusManager,
            Guid blockId,
            object designTimeBlockIdentifier,
            WorkflowScheduleModes scheduleMode,
            Guid scheduleInstance,
            string targetId)
            : base(owner, notifyInitialized, ModbusDeviceBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
        {
            _extModbusManager = extModbusManager;

            // set target localted modbus device by using identifier
            if (!Guid.TryParse(targetId, out var modbusIdent))
            {
                modbusIdent = Guid.Empty;
            }
            _extModbusDeviceIdent = modbusIdent;
            UpdateModbusDeviceByIdentifier(_extModbusDeviceIdent);
        }

        /// <summary>
        /// Detaches the value-changed handler under the lock, then runs the full detach with
        /// Guid.Empty so the wrapper's assign and unassign handlers are also removed before the
        /// base cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            lock (_lockObj)
            {
                if (_currentExtModbusDevice?.ModbusDevice != null)
                {
                    _currentExtModbusDevice.ModbusDevice.ModbusValueChanged -= ModbusDevice_ModbusValueChanged;
                }
            }
            UpdateModbusDeviceByIdentifier(Guid.Empty);

            base.OnDestroy();
        }

        /// <summary>
        /// The execute port asks the device to re-read all its values. Any other initiator is
        /// treated as a data port whose value is written to the device. The method never waits on
        /// other blocks and reports success in every case.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            if (initiatorDescriptor == ModbusDeviceBlock.ExecutePort)
            {
                lock (_lockObj)
                {
                    _currentExtModbusDevice?.ModbusDevice?.ReUpdateAllValues();
                }
            }
            else
            {
                // The as-cast gives null for initiators that are not ports, and
                // UpdateOutgoingExternalValue ignores null.
                UpdateOutgoingExternalValue(initiator as RuntimePort);
            }

            return true;
        }

        /// <summary>
        /// Repeats the constructor's parse-and-attach step, so changing the target at runtime moves
        /// the block to another device.
        /// </summary>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            // set target localted modbus device by using identifier
            if (!Guid.TryParse(TargetId, out var modbusIdent))
            {
                modbusIdent = Guid.Empty;
            }
            _extModbusDeviceIdent = modbusIdent;
            UpdateModbusDeviceByIdentifier(_extModbusDeviceIdent);
        }

        /// <summary>
        /// Only enabling triggers a push. It writes every input port's current value to the device
        /// so that values set while disabled take effect. Disabling does nothing here.
        /// </summary>
        protected override void OnEnabledChanged(bool newEnabledState)
        {
            if (newEnabledState)
            {
                // get all current values at once
                UpdateAllIncomingExternalValues();
            }
        }

        /// <summary>
        /// Seeds the output ports from the device's current values once the workflow has started.
        /// </summary>
        protected override void OnInitialized()
        {
            // output the current device values during workflow startup process
            UpdateAllOutgoingExternalValues();
        }

        /// <summary>
        /// Writes one input port's value into the matching device value. The method returns early
        /// for a port that is null, a port that is not long, bool or double, no attached device, a
        /// port id without the input prefix, or no device value with that identifier. For example,
        /// port id prefix+"speed" holding long 42, for an Int16 value, stores Convert.ToInt16(42).
        /// Convert throws OverflowException when the value does not fit, such as 70000 into Int16.
        /// </summary>
        internal void UpdateOutgoingExternalValue(RuntimePort dataPort)
        {
            if (dataPort == null) return;

            // get port details and current value
            object currentValue = null;
            var dataPortId = string.Empty;
            // Boxes the port's current value so that one Convert path can handle all three port
            // types.
            if (dataPort is RuntimeDataPort<long> dataPortAsLong)
            {
                dataPortId = dataPortAsLong.Identifier;
                currentValue = dataPortAsLong.CurrentValue;
            }
            else if (dataPort is RuntimeDataPort<bool> dataPortAsBool)
            {
                dataPortId = dataPortAsBool.Identifier;
                currentValue = dataPortAsBool.CurrentValue;
            }
            else if (dataPort is RuntimeDataPort<double> dataPortAsDouble)
            {
                dataPortId = dataPortAsDouble.Identifier;
                currentValue = dataPortAsDouble.CurrentValue;
            }

            // get external modbus device values
            var extModbusDevice = _currentExtModbusDevice?.ModbusDevice;

            // check preconditions
            if (currentValue == null || extModbusDevice == null)
                return;

            // check if current port is about incoming data and not something else
            if (!dataPortId.StartsWith(ModbusDeviceBlock.InputPortIdentifierPrefix, StringComparison.Ordinal))
                return;

            lock (_lockObj)
            {
                // check input port for valid assignments by searching modbus values which have the same port identifier
                var valueIdentifier = dataPortId.Remove(0, ModbusDeviceBlock.InputPortIdentifierPrefixLength);
                var dataValue = extModbusDevice.ModbusValues.GetValueByIdentifier(valueIdentifier);
                if (dataValue == null)
                    return;

                // For some additional scaling/conversion, check the dictionary entry if the value should be changed by its scaled value
                if (!_activeValuesScaledUsage.TryGetValue(valueIdentifier, out var useScaledValue))
                {
                    useScaledValue = false;
                }
                if (useScaledValue)
                {
                    // In scaled mode, the value is written as a double to ScaledValue, whatever
                    // the configured type is.
                    dataValue.ScaledValue = Convert.ToDouble(currentValue);
                    return;
                }

                // set value casted to the target type
                switch (dataValue.ValueConfig.ValueType)
                {
                    case ModbusValueType.Bool:
                        dataValue.Value = Convert.ToBoolean(currentValue);
                        break;

                    case ModbusValueType.UInt16:
                        dataValue.Value = Convert.ToUInt16(currentValue);
                        break;

                    case ModbusValueType.Int16:
                        dataValue.Value = Convert.ToInt16(currentValue);
                        break;

                    case ModbusValueType.UInt32:
                        dataValue.Value = Convert.ToUInt32(currentValue);
                        break;

                    case ModbusValueType.Int32:
                        dataValue.Value = Convert.ToInt32(currentValue);
                        break;

                    case ModbusValueType.Float:
                        dataValue.Value = (float)Convert.ToDouble(currentValue);
                        break;
                }
            }
        }

        private void UpdateValueScaledUsages(ModbusDeviceBlockValueSetupList valueSetups)
        {
            lock (_lockObj)
            {
                _activeValuesScaledUsage.Clear();
                if (valueSetups == null)
                    return;

                foreach (var item in valueSetups)
                {
                    if (item.IsInputActive || item.IsOutputActive)
                        _activeValuesScaledUsage[item.Identifier] = item.UseScaledValue;
                }
            }
        }

        /// <summary>
        /// Walks every port and sends each input-prefixed one to the device. Null entries are
        /// skipped.
        /// </summary>
        private void UpdateAllIncomingExternalValues()
        {
            for (int i = 0; i < Ports.Count; i++)
            {
                var port = Ports[i];
                if (port == null)
                    continue;

                // update input value
                if (port.Identifier.StartsWith(ModbusDeviceBlock.InputPortIdentifierPrefix, StringComparison.Ordinal))
                {
                    UpdateOutgoingExternalValue(port);
                }
            }
        }

        /// <summary>
        /// Takes the value list under the lock and iterates it outside the lock, sending each value
        /// to its output port.
        /// </summary>
        private void UpdateAllOutgoingExternalValues()
        {
            IReadOnlyList<IModbusValue> modbusValues = null;
            lock (_lockObj)
            {
                modbusValues = _currentExtModbusDevice?.ModbusDevice?.ModbusValues?.Values;
            }
            if (modbusValues != null)
            {
                foreach (var value in modbusValues)
                {
                    UpdateIncomingExternalValue(value);
                }
            }
        }

        /// <summary>
        /// Writes one readable device value to the port named by the output prefix plus the value's
        /// identifier. Unreadable values and values without such a port are skipped. Bool values
        /// are passed through unchanged, all four integer types are widened to Int64, and Float
        /// becomes double. In scaled mode, ScaledValue is sent as a double instead.
        /// </summary>
        private void UpdateIncomingExternalValue(IModbusValue modbusValue)
        {
            // check precondition
            if (modbusValue == null)
                return;

            if (!modbusValue.IsReadable)
                return;

            // get port and check if it's about an output entry
            var dataPort = (RuntimeDataPort)GetPort(ModbusDeviceBlock.OutputPortIdentifierPrefix + modbusValue.Identifier);
            if (dataPort == null)
                return;

            // For some additional scaling/conversion, check the dictionary entry if the value should be changed by its scaled value
            if (!_activeValuesScaledUsage.TryGetValue(modbusValue.Identifier, out var useScaledValue))
            {
                useScaledValue = false;
            }
            if (useScaledValue)
            {
                dataPort.SetValueFromOwner(this, Convert.ToDouble(modbusValue.ScaledValue));
                return;
            }

            // output value by casting it to the approriate type
            switch (modbusValue.ValueConfig.ValueType)
            {
                case ModbusValueType.Bool:
                    dataPort.SetValueFromOwner(this, modbusValue.Value);
                    break;

                case ModbusValueType.UInt16:
                case ModbusValueType.Int16:
                case ModbusValueType.UInt32:
                case ModbusValueType.Int32:
                    dataPort.SetValueFromOwner(this, Convert.ToInt64(modbusValue.Value));
                    break;

                case ModbusValueType.Float:
                    dataPort.SetValueFromOwner(this, Convert.ToDouble(modbusValue.Value));
                    break;
            }
        }

        /// <summary>
        /// Removes all three handlers from the previous wrapper and clears it first, so the block
        /// never listens to two devices at once. For a non-empty id it looks up the wrapper. When
        /// one is found, it pushes the current values to the output ports before subscribing. An
        /// unknown id leaves no device attached.
        /// </summary>
        private void UpdateModbusDeviceByIdentifier(Guid deviceIdentifier)
        {
            lock (_lockObj)
            {
                if (_currentExtModbusDevice != null)
                {
                    if (_currentExtModbusDevice.ModbusDevice != null)
                    {
                        _currentExtModbusDevice.ModbusDevice.ModbusValueChanged -= ModbusDevice_ModbusValueChanged;
                    }
                    _currentExtModbusDevice.BeforeUnassignModbusDevice -= CurrentExtDevice_BeforeUnassignModbusDevice;
                    _currentExtModbusDevice.AfterAssignModbusDevice -= CurrentExtDevice_AfterAssignModbusDevice;
                    _currentExtModbusDevice = null;
                }

                if (deviceIdentifier != Guid.Empty)
                {
                    _currentExtModbusDevice = _extModbusManager.GetModbusDevice(deviceIdentifier);
                    if (_currentExtModbusDevice != null)
                    {
                        UpdateAllOutgoingExternalValues();
                        _currentExtModbusDevice.BeforeUnassignModbusDevice += CurrentExtDevice_BeforeUnassignModbusDevice;
                        _currentExtModbusDevice.AfterAssignModbusDevice += CurrentExtDevice_AfterAssignModbusDevice;

                        if (_currentExtModbusDevice.ModbusDevice != null)
                        {
                            // The inner device may be missing at this point. In that case,
                            // AfterAssignModbusDevice adds the value subscription later.
                            _currentExtModbusDevice.ModbusDevice.ModbusValueChanged += ModbusDevice_ModbusValueChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the value-changed subscription on the device that is currently inside the wrapper.
        /// </summary>
        private void CurrentExtDevice_AfterAssignModbusDevice(object sender, EventArgs e)
        {
            if (_currentExtModbusDevice?.ModbusDevice != null)
            {
                _currentExtModbusDevice.ModbusDevice.ModbusValueChanged += ModbusDevice_ModbusValueChanged;
            }
        }

        /// <summary>
        /// Unsubscribes before the inner device is removed, so it no longer sends values to this
        /// block.
        /// </summary>
        private void CurrentExtDevice_BeforeUnassignModbusDevice(object sender, EventArgs e)
        {
            if (_currentExtModbusDevice?.ModbusDevice != null)
            {
                _currentExtModbusDevice.ModbusDevice.ModbusValueChanged -= ModbusDevice_ModbusValueChanged;
            }
        }

        /// <summary>
        /// Ignores changes while the block is disabled, while no wrapper is attached, or while the
        /// wrapper is inactive. The check runs under the lock, but the port update runs outside it.
        /// </summary>
        private void ModbusDevice_ModbusValueChanged(object sender, IModbusValueChangedEventArgs e)
        {
            if (!Enabled)
                return;

            lock (_lockObj)
            {
                if (_currentExtModbusDevice == null)
                    return;

                if (!_currentExtModbusDevice.IsActive)
                    return;
            }

            UpdateIncomingExternalValue(e?.ModbusValueObject);
        }
    }
}

/*
 * Subscribes to the input signals of one DALI line engine, which the shared manager looks up from
 * the block's target id. Only signals whose short address, instance number and instance type pass
 * the block's filters are passed on. Filters come from comma-separated number lists and a type
 * code, set through ports in RunInternal or through properties in OnPropertyChanged. An accepted
 * signal updates the stored readings and address outputs; the generic block type then publishes
 * raw or percent-scaled values, while the occupancy and push-button types hand off to their
 * ProcessInputSignal override. Changing the target id or destroying the block runs AttachToLine
 * again.
 */
using A;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Dali.Engine {

    class DaliLineInputRuntimeBlock : RuntimeBlock {

        /// <summary>
        /// Manager used by AttachToLine to map a target line Guid to an ExternalDaliLine.
        /// </summary>
        private readonly ExternalDaliManager
            _daliManager;
        /// <summary>
        /// Generic event output, looked up once in the constructor; it is null when the block has
        /// no such port, hence the ?. at every trigger.
        /// </summary>
        protected readonly RuntimeEventOutPort
            _eventPort;
        /// <summary>
        /// _scaleToPercent switches PublishValues to percent output; _sendOnlyOnChange withholds
        /// the generic event when a signal repeats the stored value and event code.
        /// </summary>
        bool
            _scaleToPercent,
            _sendOnlyOnChange;
        /// <summary>
        /// Instance type that signals must carry; 32 accepts every type, and values coming from the
        /// port are cut to 0..63.
        /// </summary>
        byte
            _instanceTypeFilter;
        /// <summary>
        /// Value of the last accepted signal; together with _eventValue it decides whether a new
        /// signal counts as a change.
        /// </summary>
        UInt64
            _value;
        /// <summary>
        /// Event code of the last accepted signal; it is protected because subclasses decode it in
        /// ProcessInputSignal.
        /// </summary>
        protected UInt16
            _eventValue;
        /// <summary>
        /// Range reported with the last value; _valueMax is also the divisor for percent scaling.
        /// </summary>
        UInt64
            _valueMin,
            _valueMax;
        byte
            _resolution;
        /// <summary>
        /// False until the first accepted signal; PublishValues writes nothing while it is false.
        /// </summary>
        bool
            _hasValue;
        ExternalDaliLine
            _daliLine;
        /// <summary>
        /// Engine whose DeviceInputSignal event this block subscribed to; it is kept so
        /// AttachToLine can unsubscribe before switching lines.
        /// </summary>
        IDaliLineEngine
            _lineEngine;
        /// <summary>
        /// Bit n set means short address n (0..63) is accepted; all bits set accepts every address.
        /// </summary>
        UInt64
            _shortAddressMask;
        /// <summary>
        /// Bit n set means instance number n (0..31) is accepted; all bits set accepts every
        /// instance.
        /// </summary>
        UInt32
            _instanceNoMask;

        public DaliLineInputRuntimeBlock(RuntimeWorkflowModel
            model, INotifyInitialized
            notifier, IBlockType
            blockType, Guid
            id, object groupObject, WorkflowScheduleModes
            scheduleMode, Guid
            guid, Guid
            target, ExternalDaliManager daliManager)
            : base(model, notifier, blockType, id, groupObject, scheduleMode, guid, target.ToString()) {
            this._daliManager = daliManager;
            // Both masks start fully open, so every address and instance number passes until a
            // list is set.
            this._shortAddressMask = UInt64.MaxValue;
            this._instanceNoMask = UInt32.MaxValue;
            // The type filter depends on the concrete definition: 32 for the generic block, 3 for
            // occupancy and 1 for push button.
            _instanceTypeFilter = 32;
            if (Type == DaliLineInputOccupancyBlock.BlockDefinition) {
                _instanceTypeFilter = 3;
            }
            else if (Type == DaliLineInputPushButtonBlock.BlockDefinition) {
                _instanceTypeFilter = 1;
            }
            // Stored readings are cleared before attaching, so the first signal received from the
            // line counts as a change.
            ResetValues();
            _lineEngine = null;
            // _eventPort is readonly, so it can only be resolved here in the constructor.
            _eventPort = GetPort(DaliLineInputGenericBlockDefinition.EventOutput) as RuntimeEventOutPort;
            // Subscribes to the target line through the same path used when the target id changes.
            AttachToLine(target.ToString());
        }

        public virtual void ProcessInputSignal(
            DaliStdInputSignalEventArgs
                eventArgs, bool
                sendEvent) {
        }

        protected override void OnDestroy() {
            // An empty id makes AttachToLine unsubscribe from the current engine before the base
            // teardown runs.
            AttachToLine(string.Empty);
            base.OnDestroy();
        }

        /// <summary>
        /// Runs when an address, instance number or instance type input triggers the block, and
        /// applies the new filter value read from the port or property that started the run. Any
        /// other initiator leaves the filters unchanged and returns true.
        /// </summary>
        protected override bool RunInternal(object
            initiator,
            object
            initiatorDescriptor,
            RuntimePort
            remoteInitiator,
            out List < RuntimeBlock >
            waitingForBlocks,
            ref bool
            blockRequestedReschedule) {
            bool result = true;
            waitingForBlocks = null;
            if (initiatorDescriptor == DaliLineInputGenericBlockDefinition.AddressInput.PortDescriptor) {
                RuntimeDataPort < string >
                    port = GetPort(DaliLineInputGenericBlockDefinition.AddressInput.PortDescriptor) as RuntimeDataPort < string >;
                string 
                    value;
                // If an upstream block has no value yet, waitingForBlocks is set and the filter is
                // not changed; result is returned to the engine in either case.
                result = port.GetValue(port, out value, out waitingForBlocks);
                if (waitingForBlocks == null)
                    if (result)
                        SetShortAddressFilter(value);
            }
            else if (initiatorDescriptor == DaliLineInputGenericBlockDefinition.AddressInput.PropertyDescriptor) {
                RuntimeBlockProperty < string >
                    property = (RuntimeBlockProperty < string >)GetProperty(DaliLineInputGenericBlockDefinition.AddressInput.PropertyDescriptor);
                if (property != null) {
                    string 
                        value = property.Value;
                    SetShortAddressFilter(value);
                }
            }
            if (initiatorDescriptor == DaliLineInputGenericBlockDefinition.SecondaryAddressInput.PortDescriptor) {
                RuntimeDataPort < string >
                    port = GetPort(DaliLineInputGenericBlockDefinition.SecondaryAddressInput.PortDescriptor) as RuntimeDataPort < string >;
                string 
                    value;
                result = port.GetValue(port, out value, out waitingForBlocks);
                if (waitingForBlocks == null)
                    if (result)
                        SetInstanceNoFilter(value);
            }
            else if (initiatorDescriptor == DaliLineInputGenericBlockDefinition.SecondaryAddressInput.PropertyDescriptor) {
                RuntimeBlockProperty < string >
                    property = (RuntimeBlockProperty < string >)GetProperty(DaliLineInputGenericBlockDefinition.SecondaryAddressInput.PropertyDescriptor);
                if (property != null) {
                    string 
                        value = property.Value;
                    SetInstanceNoFilter(value);
                }
            }
            // The instance-type input is honoured only for the generic block type; occupancy and
            // push-button blocks keep their fixed filter.
            if (initiatorDescriptor == DaliLineInputGenericBlockDefinition.InstanceTypeFilterInput.PortDescriptor && Type == DaliLineInputGenericBlockDefinition.BlockDefinition) {
                RuntimeDataPort < Int64 >
                    port = GetPort(DaliLineInputGenericBlockDefinition.InstanceTypeFilterInput.PortDescriptor) as RuntimeDataPort < Int64 >;
                Int64 
                    value;
                result = port.GetValue(port, out value, out waitingForBlocks);
                if (waitingForBlocks == null)
                    if (result)
                        _instanceTypeFilter = (byte)((Int64)value & 0x3f);
            }
            else if (initiatorDescriptor == DaliLineInputGenericBlockDefinition.InstanceTypeFilterInput.PropertyDescriptor && Type == DaliLineInputGenericBlockDefinition.BlockDefinition) {
                RuntimeBlockProperty < long >
                    property = (RuntimeBlockProperty < long >)GetProperty(DaliLineInputGenericBlockDefinition.InstanceTypeFilterInput.PropertyDescriptor);
                if (property != null) {
                    Int64 
                        value = (Int64)(property.Value);
                    _instanceTypeFilter = (byte)(value & 0x3f);
                }
            }
            // Result is true unless a port read reported failure.
            return result;
        }

        /// <summary>
        /// Applies property edits at runtime; each identifier maps to the same filter setters or
        /// option flags that the ports and the constructor use.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty
            property) {
            base.OnPropertyChanged(property);
            if (property.Descriptor.Identifier == DaliLineInputGenericBlockDefinition.SecondaryAddressInput.PropertyDescriptor.Identifier) {
                SetInstanceNoFilter(((RuntimeBlockProperty < string >)(object)property).Value);
            }
            else if (property.Descriptor.Identifier == DaliLineInputGenericBlockDefinition.InstanceTypeFilterInput.PropertyDescriptor.Identifier && Type == DaliLineInputGenericBlockDefinition.BlockDefinition) {
                // The property holds an enum value that is cast straight to byte, without the 0x3f
                // mask that the port path applies.
                _instanceTypeFilter = (byte)((RuntimeBlockProperty < DaliInputInstanceTypeFilter >)(object)property).Value;
            }
            else if (property.Descriptor.Identifier == DaliLineInputGenericBlockDefinition.AddressInput.PropertyDescriptor.Identifier) {
                SetShortAddressFilter(((RuntimeBlockProperty < string >)(object)property).Value);
            }
            else if (property.Descriptor.Identifier == DaliLineInputGenericBlockDefinition.FirstOption.Identifier) {
                // Switching percent mode republishes the stored readings at once and triggers the
                // event, as long as a value has been received.
                _scaleToPercent = ((RuntimeBlockProperty < bool >)(object)property).Value;
                PublishValues(true);
            }
            else if (property.Descriptor.Identifier == DaliLineInputGenericBlockDefinition.SecondOption.Identifier) {
                // Takes effect from the next accepted signal; nothing is republished now.
                _sendOnlyOnChange = ((RuntimeBlockProperty < bool >)(object)property).Value;
            }
            else if (property.Descriptor.Identifier == DaliLineInputGenericBlockDefinition.FirstOption.Identifier) {
                _scaleToPercent = ((RuntimeBlockProperty < bool >)(object)property).Value;
                PublishValues(true);
            }
        }

        protected override void OnTargetIdChanged(string
            newTargetId, string
            oldTargetId) {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            // Moves the signal subscription to the line named by the new target id.
            AttachToLine(newTargetId);
        }

        protected virtual void OnInputSignalReceived(
            DaliStdInputSignalEventArgs
                eventArgs) {
        }

        /// <summary>
        /// Parses a comma-separated list of short addresses into _shortAddressMask, e.g. "1,3" sets
        /// bits 1 and 3 for a mask of 10; numbers above 63 are skipped, and int.Parse accepts
        /// spaces around each number. Null or empty reopens the filter to every address. On a parse
        /// failure such as "1,x" it logs and notifies and keeps the previous mask, because the new
        /// mask is assigned only after the whole list converts.
        /// </summary>
        internal void SetShortAddressFilter(string
            eventValues) {
            if (string.IsNullOrEmpty(eventValues)) {
                _shortAddressMask = UInt64.MaxValue;
            }
            else
                try {
                    List < int >
                        convertedValues = new List < int > (Array.ConvertAll < string, int > (eventValues.Split(new[] { ',' }), int.Parse));
                    UInt64 
                        shortAddressMask = 0;
                    foreach (int shortAddress in convertedValues)
                        if (shortAddress <= 0x3f) {
                            shortAddressMask |= (UInt64)1 << shortAddress;
                        }
                    _shortAddressMask = shortAddressMask;
                }
                catch (Exception ex) {
                    SympholightCore.Workflow.Engine.RuntimeBlock._logbook.Error(string.Format(OPS.K(139226), DisplayName, Id, ex.Message));
                    _notifier.Error(OPS.K(139335));
                }
        }

        /// <summary>
        /// Uses the same scheme for instance numbers in a 32-bit mask, e.g. "0,2" gives mask 5;
        /// numbers above 31 are skipped, empty input reopens the filter, and a parse error keeps
        /// the old mask after logging and notifying.
        /// </summary>
        internal void SetInstanceNoFilter(string
            eventValues) {
            if (string.IsNullOrEmpty(eventValues)) {
                _instanceNoMask = UInt32.MaxValue;
            }
            else
                try {
                    List < int >
                        convertedValues = new List < int > (Array.ConvertAll < string, int > (eventValues.Split(new[] { ',' }), int.Parse));
                    UInt32 
                        instanceNoMask = 0;
                    foreach (int instanceNo in convertedValues)
                        if (instanceNo <= 0x1f) {
                            instanceNoMask |= (UInt32)1 << instanceNo;
                        }
                    _instanceNoMask = instanceNoMask;
                }
                catch (Exception ex) {
                    SympholightCore.Workflow.Engine.RuntimeBlock._logbook.Error(string.Format(OPS.K(139537), DisplayName, Id, ex.Message));
                    _notifier.Error(OPS.K(139664));
                }
        }

        /// <summary>
        /// Unsubscribes from the current engine first so the handler is never attached twice, then
        /// looks up the line for targetId; when no line or engine is found, the block stays
        /// unsubscribed. Text that is not a Guid makes the Guid constructor throw FormatException.
        /// </summary>
        private void AttachToLine(string
            targetId) {
            if (_lineEngine != null) {
                _lineEngine.DeviceInputSignal -= OnDeviceInputSignal;
            }
            Guid lineId = String.IsNullOrEmpty(targetId) ? Guid.Empty : new Guid(targetId);
            _daliLine = _daliManager.GetDaliLine(lineId);
            if (_daliLine?.LineEngine != null) {
                _lineEngine = _daliLine.LineEngine;
                _lineEngine.DeviceInputSignal += OnDeviceInputSignal;
            }
        }

        private void OnDeviceInputSignal(object
            sender,
            DaliInputSignalEventArgs
            dali2StdOccupancy) {
            // Only DaliStdInputSignalEventArgs carry the address, instance number and type the
            // filters need, so other argument types are ignored.
            var dali2StdEventInfo = dali2StdOccupancy as DaliStdInputSignalEventArgs;
            if (dali2StdEventInfo != null) {
                // All three filters must pass; e.g. under the push-button type filter 1, a signal
                // of instance type 3 is dropped.
                bool daliRuntimeBlockCheck = IsShortAddressSelected(dali2StdEventInfo.ShortAddress) && IsInstanceNoSelected(dali2StdEventInfo.InstanceNo) &&
                                          IsInstanceTypeSelected(dali2StdEventInfo.InstanceType);
                if (daliRuntimeBlockCheck) {
                    // A signal counts as a change when its event value or value differs from the
                    // stored one, or when nothing is stored yet; min, max and resolution are
                    // refreshed only in that case.
                    bool isValueChangeNecessary = _eventValue != dali2StdOccupancy.EventValue || _value != dali2StdOccupancy.Value || !_hasValue;
                    if (isValueChangeNecessary) {
                        _value = dali2StdOccupancy.Value;
                        _valueMin = dali2StdOccupancy.ValueMin;
                        _valueMax = dali2StdOccupancy.ValueMax;
                        _eventValue = dali2StdOccupancy.EventValue;
                        _resolution = dali2StdOccupancy.Resolution;
                        _hasValue = true;
                    }
                    // With _sendOnlyOnChange false, every accepted signal raises the event; with
                    // it true, a repeat of the same value and event code does not.
                    bool sendEvent = !_sendOnlyOnChange || isValueChangeNecessary;
                    // Address, instance number and event code outputs are written for every
                    // accepted signal, even one that brings no change.
                    GetPort < Int64, Int64 > (DaliLineInputGenericBlockDefinition.AddressOutput)?.SetValueFromOwner(this, dali2StdEventInfo.ShortAddress);
                    GetPort < Int64, Int64 > (DaliLineInputGenericBlockDefinition.SecondaryAddressOutput)?.SetValueFromOwner(this, dali2StdEventInfo.InstanceNo);
                    GetPort < Int64, Int64 > (DaliLineInputGenericBlockDefinition.IntegerOutput1)?.SetValueFromOwner(this, _eventValue);
                    // Only the generic type publishes the numeric outputs and honours sendEvent;
                    // occupancy and push-button types decode the event value in ProcessInputSignal
                    // and always receive true.
                    if (Type == DaliLineInputGenericBlockDefinition.BlockDefinition) {
                        PublishValues(sendEvent);
                    } else {
                        ProcessInputSignal(dali2StdEventInfo, true);
                    }
                }
            }
        }

        private bool IsShortAddressSelected(byte
            dali2ShortAddress) {
            // Tests one bit of the 64-bit mask, e.g. address 5 checks bit value 32.
            ulong _shortAddressBit = (ulong)(1UL << dali2ShortAddress);
            return (_shortAddressMask & _shortAddressBit) != 0;
        }

        private bool IsInstanceNoSelected(byte
            dali2InstanceNo) {
            // The shift runs on a 32-bit int, e.g. instance 4 checks bit value 16.
            ulong _instanceNoBit = (uint)(1 << (dali2InstanceNo));
            return (_instanceNoMask & _instanceNoBit) != 0;

        }

        private bool IsInstanceTypeSelected(byte
            dali2InstanceType) {
            // 32 is the wildcard; any other filter value must equal the signal's instance type
            // exactly.
            return _instanceTypeFilter == 32 || dali2InstanceType == _instanceTypeFilter;
        }

        /// <summary>
        /// Clears the stored readings, so the next accepted signal counts as a change and
        /// PublishValues stays silent until then.
        /// </summary>
        private void ResetValues() {
            _hasValue = false;
            _eventValue = 0;
            _value = 0;
            _valueMin = 0;
            _valueMax = 0;
            _resolution = 0;
        }

        private void PublishValues(bool
            generateEvent) {
            // Nothing is published before the first accepted signal.
            if (!_hasValue) {
                return;
            }
            GetPort < Int64, Int64 > (DaliLineInputGenericBlockDefinition.IntegerOutput1)?.SetValueFromOwner(this, _eventValue);
            GetPort < Int64, Int64 > (DaliLineInputGenericBlockDefinition.IntegerOutput2)?.SetValueFromOwner(this, _resolution);
            if (_scaleToPercent) {
                // A zero maximum would mean dividing by zero, so 0 percent is reported instead.
                if (_valueMax == 0) {
                    GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput1)?.SetValueFromOwner(this, 0);
                }
                else {
                    // Gives the value as a percent of _valueMax, e.g. value 128 of max 255 gives
                    // about 50.2; outputs 2 and 3 then report the fixed range 0 and 100.
                    GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput1)?.SetValueFromOwner(this, (double)_value / _valueMax * 100);
                }
                GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput2)?.SetValueFromOwner(this, 0);
                GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput3)?.SetValueFromOwner(this, 100);
            }
            else {
                // Without scaling, the raw value, minimum and maximum are sent out unchanged as
                // doubles.
                GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput1)?.SetValueFromOwner(this, (double)_value);
                GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput2)?.SetValueFromOwner(this, (double)_valueMin);
                GetPort < double, double > (DaliLineInputGenericBlockDefinition.DoubleOutput3)?.SetValueFromOwner(this, (double)_valueMax);
            }
            if (generateEvent) {
                    _eventPort?.Trigger();
            }
        }
    }
}

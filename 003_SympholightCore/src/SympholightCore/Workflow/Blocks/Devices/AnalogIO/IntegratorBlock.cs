/*
 * Turns readings from an analog I/O functional interface into scaled workflow outputs. Device
 * event handlers queue analog readings (raw values plus per-channel changed flags) and digital
 * slot updates, then schedule the block. RunInternal later drains both queues: it maps each
 * changed channel linearly from its input range to its output range, optionally clamps the result,
 * raises edge-triggered overflow events, and forwards the digital bitfield to the counter port.
 * Channel i uses the i-th entry of each per-channel list, and those lists fill in the order ports
 * and properties are created. A changed target, validity or live device re-attaches the interface
 * and clears the queues.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Blocks.Devices.Common;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.AnalogIo;
using Torverex.Devices.Interfaces.DigitalInput;
using Torverex.Utils;
using Torverex.Devices.DeviceManagement;

namespace SympholightCore.Workflow.Blocks.Devices.AnalogIO
{
    /// <summary>
    /// Scales the analog values of IAnalogIo interfaces and forwards their digital counter values.
    /// </summary>
    sealed class IntegratorBlock : FunctionalInterfaceDeviceRuntimeDataBlock<IAnalogIoInterface>
    {
        /// <summary>
        /// The queue containing analog values
        /// </summary>
        private readonly Queue<Tuple<int[], bool[]>> antiAliasAnalogQueue;
        /// <summary>
        /// The queue containing digital values
        /// </summary>
        private readonly Queue<Tuple<int, int>> _antiAliasDigitalQueue;

        #region Stellwerte
        /// <summary>
        /// The counter value of the digital inputs.
        /// </summary>
        private readonly RuntimeDataPort<long> _counterValue;
        /// <summary>
        /// Pegelanpassung
        /// </summary>
        private readonly RuntimeBlockProperty<bool> _levelAdjustment;
        /// <summary>
        /// The scaled output values.
        /// </summary>
        private readonly List<RuntimeDataPort<double>> _portValues;
        /// <summary>
        /// The starts
        /// </summary>
        private readonly List<RuntimeBlockPropertyLong> _starts;
        /// <summary>
        /// The ends
        /// </summary>
        private readonly List<RuntimeBlockPropertyLong> _ends;
        /// <summary>
        /// The min values
        /// </summary>
        private readonly List<RuntimeBlockPropertyDouble> _minValues;
        /// <summary>
        /// The max values
        /// </summary>
        private readonly List<RuntimeBlockPropertyDouble> _maxValues;
        #endregion

        #region Events
        /// <summary>
        /// The start overflow strings
        /// </summary>
        private readonly List<RuntimeBlockEvent> _startOverflowEvents;
        /// <summary>
        /// The stop overflow strings
        /// </summary>
        private readonly List<RuntimeBlockEvent> _stopOverflowEvents;
        /// <summary>
        /// The start overflow event flags
        /// </summary>
        private readonly List<bool> _startOverflowEventsFlag;
        /// <summary>
        /// The stop overflow event flags
        /// </summary>
        private readonly List<bool> _stopOverflowEventsFlag;
        #endregion

        /// <summary>
        /// Runs the specified initiator.
        /// </summary>
        /// <param name="initiator">The initiator.</param>
        /// <param name="initiatorDescriptor">The initiator descriptor.</param>
        /// <param name="remoteInitiator">The remote initiator.</param>
        /// <param name="waitingForBlocks">The waiting for blocks.</param>
        /// <param name="blockRequestedReschedule">if set to <c>true</c> [block requested reschedule].</param>
        /// <returns><c>false</c> if a configured range is invalid, <c>true</c> otherwise.</returns>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Counts are snapshotted inside DoTimedOperation, as is every queue access in this
            // class, because device event handlers enqueue concurrently; each loop refreshes its
            // count after every dequeue, so readings that arrive during the run are drained too.
            int analogQueueCount = 0, digitalQueueCount = 0;
            waitingForBlocks = null;

            DoTimedOperation(delegate
            {
                analogQueueCount = antiAliasAnalogQueue.Count;
                digitalQueueCount = _antiAliasDigitalQueue.Count;
            });
            // Analog readings are handled oldest first, and each one overwrites the ports of the
            // channels it marks changed, so a port ends holding the value from the newest reading
            // that touched it.
            while (analogQueueCount > 0)
            {
                Tuple<int[], bool[]> analogInputs = null;
                DoTimedOperation(delegate
                {
                    analogInputs = antiAliasAnalogQueue.Dequeue();
                    analogQueueCount = antiAliasAnalogQueue.Count;
                });
                // Item1 and Item2 have equal length because AnalogInput_ValuesChanged discards
                // mismatched readings; i also indexes every per-channel list, and scheduling from
                // this class is only requested once those lists have at least that many entries.
                for (int i = 0; i < analogInputs.Item1.Length; i++)
                {
                    // A channel whose flag is false is skipped entirely, leaving its port value
                    // and overflow flags as they were.
                    if (analogInputs.Item2[i] == true)
                    {
                        var currentValue = analogInputs.Item1[i];

                        long inStart = _starts[i].Value, inEnd = _ends[i].Value;
                        double outStart = _minValues[i].Value, outEnd = _maxValues[i].Value;
                        // Linear map from [inStart, inEnd] to [outStart, outEnd]: with inStart 0,
                        // inEnd 1000, outStart 0 and outEnd 10, a raw 250 gives 250/1000*10+0 =
                        // 2.5 and a raw 1200 gives 12; the cast to double keeps the division
                        // fractional.
                        var outResult = ((currentValue - inStart)/(double) (inEnd - inStart))*(outEnd - outStart) +
                                        outStart;

                        // With level adjustment on, the result is clamped to the output range, so
                        // the raw 1200 above is written as 10; with it off, raw values outside the
                        // input range extrapolate past the output bounds.
                        if (_levelAdjustment.Value)
                        {
                            if (outResult < outStart) outResult = outStart;
                            if (outResult > outEnd) outResult = outEnd;
                        }
                        _portValues[i].SetValueFromOwner(this, outResult);

                        // An inverted input or output range ends the run with false; this
                        // channel's port has already been written, and readings still queued stay
                        // queued for a later run.
                        if (inStart > inEnd || outStart > outEnd)
                            return false;
                        // The flag makes the start-overflow event edge-triggered: it fires on the
                        // first reading below inStart, and any reading at or above inStart re-arms
                        // it.
                        if (currentValue < inStart)
                        {
                            if (!_startOverflowEventsFlag[i])
                            {
                                _startOverflowEvents[i].TriggerEvent();
                                _startOverflowEventsFlag[i] = true;
                            }
                        }
                        else
                            _startOverflowEventsFlag[i] = false;

                        // Same rule above inEnd: raws 1200, 1300, 500, 1100 with inEnd 1000 fire
                        // the stop-overflow event on 1200 and again on 1100, because 500 cleared
                        // the flag.
                        if (currentValue > inEnd)
                        {
                            if (!_stopOverflowEventsFlag[i])
                            {
                                _stopOverflowEvents[i].TriggerEvent();
                                _stopOverflowEventsFlag[i] = true;
                            }
                        }
                        else
                            _stopOverflowEventsFlag[i] = false;
                    }
                }
            }
            // Digital updates are drained after the analog ones and only the bitfield (Item2) is
            // forwarded, the slot being ignored, so the counter port ends with the newest queued
            // bitfield.
            while (digitalQueueCount > 0)
            {
                Tuple<int, int> bitValues = null;
                DoTimedOperation(delegate
                {
                    bitValues = _antiAliasDigitalQueue.Dequeue();
                    digitalQueueCount = _antiAliasDigitalQueue.Count;
                });
                _counterValue.SetValueFromOwner(this, (long)bitValues.Item2);
            }
            return true;
        }

        /// <summary>
        /// Called when a [target identifier changed].
        /// </summary>
        /// <param name="newTargetId">The new target identifier.</param>
        /// <param name="oldTargetId">The old target identifier.</param>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // The base class updates ObservedDevice from the new id first, and
            // TryGetSourceIAnalogIo reads ObservedDevice, so this call must come after it.
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            TryGetSourceIAnalogIo();
        }
        /// <summary>
        /// Called when [is target valid changed].
        /// </summary>
        /// <param name="isTargetValid">if set to <c>true</c> [is target valid].</param>
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            if (isTargetValid)
            {
                TryGetSourceIAnalogIo();
            }
            else
            {
                // Losing a valid target detaches the current interface and drops all queued
                // readings, so a later run processes none of them.
                SetNewInterface(null);
                DoTimedOperation(() => ClearAntialiasQueue());
            }
        }

        #region Live-Environment

        protected override void FunctionalInterface_Changed(ILiveDevice oldLiveDevice, ILiveDevice newLiveDevice)
        {
            base.FunctionalInterface_Changed(oldLiveDevice, newLiveDevice);
            // The base class calls this when the observed device's live device changes, including
            // through the ObservedDevice setter; the block then re-attaches to the new live
            // device's interface.
            TryGetSourceIAnalogIo();
        }

        #endregion

        /// <summary>
        /// Clears the antialias queue.
        /// </summary>
        private void ClearAntialiasQueue()
        {
            antiAliasAnalogQueue.Clear();
            _antiAliasDigitalQueue.Clear();
        }
        /// <summary>
        /// Drops all but the latest queued values.
        /// </summary>
        private void TrimAntialiasQueue()
        {
            // Keeps only the newest entry in each queue; an empty or single-entry queue is left as
            // it is.
            while (antiAliasAnalogQueue.Count > 1)
                antiAliasAnalogQueue.Dequeue();
            while (_antiAliasDigitalQueue.Count > 1)
                _antiAliasDigitalQueue.Dequeue();
        }
        #region RuntimePort-Handling

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            // Each double data port becomes the next channel's output, so channel order follows
            // creation order; other ports are sorted into start or stop overflow events by
            // identifier text, and Locale.VALUE is tested first.
            var p = port as RuntimeDataPort<double>;
            if (p != null)
            {
                _portValues.Add(p);
            }
            else
            {
                if (port.Identifier.Contains(Locale.VALUE))
                {
                    _startOverflowEvents.Add((RuntimeBlockEvent) port);
                    // A false flag is added with each event so the flag list stays index-aligned
                    // with its event list.
                    _startOverflowEventsFlag.Add(false);
                }
                else if (port.Identifier.Contains(Locale.EVALUE))
                {
                    _stopOverflowEvents.Add((RuntimeBlockEvent) port);
                    _stopOverflowEventsFlag.Add(false);
                }
            }
        }
        protected override void OnPortRemoved(RuntimePort port)
        {
            // Remove events call the removal hook of the base class here.
            base.OnPortRemoved(port);
            // Removal repeats OnPortCreated's tests. For events, the returned index drops the
            // matching flag so the two lists stay aligned, and every later channel shifts down by
            // one.
            if (port is RuntimeDataPort<double>)
            {
                RemoveFromListByIdentifier(port, _portValues);
            }
            else if (port.Identifier.Contains(Locale.VALUE))
            {
                int index = RemoveFromListByIdentifier(port, _startOverflowEvents);
                if (index >= 0 && index < _startOverflowEventsFlag.Count) _startOverflowEventsFlag.RemoveAt(index);
            }
            else if (port.Identifier.Contains(Locale.EVALUE))
            {
                int index = RemoveFromListByIdentifier(port, _stopOverflowEvents);
                if (index >= 0 && index < _stopOverflowEventsFlag.Count) _stopOverflowEventsFlag.RemoveAt(index);
            }
        }
        
        
        #endregion

        #region RuntimeProperty-Handling
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            // With Locale.START in the identifier, Locale.ANALOG goes to _starts and
            // Locale.DIGITAL to _ends; without it, Locale.ANALOG goes to _minValues and
            // Locale.DIGITAL to _maxValues. Each entry is appended as the next channel's, and a
            // property matching none is handled only by the base class.
            if(property.Identifier.Contains(Locale.START))
            {
                if (property.Identifier.Contains(Locale.ANALOG)) _starts.Add((RuntimeBlockPropertyLong) property);
                else if (property.Identifier.Contains(Locale.DIGITAL)) _ends.Add((RuntimeBlockPropertyLong) property);
            }
            else
            {
                if (property.Identifier.Contains(Locale.ANALOG)) _minValues.Add((RuntimeBlockPropertyDouble) property);
                else if (property.Identifier.Contains(Locale.DIGITAL)) _maxValues.Add((RuntimeBlockPropertyDouble) property);
            }
            // A new range property may complete the lists for a reading already waiting, so the
            // oldest queued reading is peeked to get its channel count.
            Tuple<int[], bool[]> values = null;
            DoTimedOperation(() => values = antiAliasAnalogQueue.Count > 0 ? antiAliasAnalogQueue.Peek() : null);
            // With an empty queue, values is null and the lifted comparison is false, so nothing
            // is scheduled; only the four range lists are compared here.
            if (values?.Item1.Length <= _starts.Count && values.Item1.Length <= _ends.Count && values.Item1.Length <= _minValues.Count && values.Item1.Length <= _maxValues.Count)
                Owner.ScheduleBlock(this);
        }
        private static int RemoveFromListByIdentifier<T>(RuntimePort port, List<T> list) where T : RuntimePort
        {
            // Searches from the end and removes only the last entry whose identifier matches under
            // culture-invariant comparison, returning its index, or -1 if none matches.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Identifier.Equals(port.Identifier, StringComparison.InvariantCulture))
                {
                    list.RemoveAt(i);
                    return i;
                }
            }
            return -1;
        }
        private static void RemoveFromListByIdentifier<T>(RuntimeBlockProperty property, List<T> list) where T : RuntimeBlockProperty
        {
            // Unlike the port overload, this removes every matching entry and any null entry, and
            // returns nothing.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var p = list[i] as RuntimeBlockProperty;
                if (p == null || p.Identifier.Equals(property.Identifier, StringComparison.InvariantCulture))
                    list.RemoveAt(i);
            }
        }
        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);
            // Uses the same identifier tests as OnPropertyCreated, so a property is removed from
            // the list it was added to.
            if (property.Identifier.Contains(Locale.START))
            {
                if (property.Identifier.Contains(Locale.ANALOG)) RemoveFromListByIdentifier(property, _starts);
                else if (property.Identifier.Contains(Locale.DIGITAL)) RemoveFromListByIdentifier(property, _ends);
            }
            else
            {
                if (property.Identifier.Contains(Locale.ANALOG)) RemoveFromListByIdentifier(property, _minValues);
                else if (property.Identifier.Contains(Locale.DIGITAL)) RemoveFromListByIdentifier(property, _maxValues);
            }
            // Same check as after creation: schedule only if a reading is queued and the range
            // lists still cover its channel count.
            Tuple<int[], bool[]> values = null;
            DoTimedOperation(() => values = antiAliasAnalogQueue.Count > 0 ? antiAliasAnalogQueue.Peek() : null);
            if (values?.Item1.Length <= _starts.Count && values.Item1.Length <= _ends.Count && values.Item1.Length <= _minValues.Count && values.Item1.Length <= _maxValues.Count)
                Owner.ScheduleBlock(this);
        }
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public IntegratorBlock(RuntimeWorkflowModel owner, INotifyInitialized initializeCallback, IBlockType designTimeBlockType,
            DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider,
            FunctionalInterfaceRepository<IAnalogIoInterface> repository, Guid id, object initialOrder,
            WorkflowScheduleModes scheduleMode, Guid blockScheduleOrderId, Guid targetDeviceId) :
            base(owner, initializeCallback, designTimeBlockType, devicesManager, functionalInterfaceProvider, repository, id, initialOrder, scheduleMode, blockScheduleOrderId, targetDeviceId)
        {
            // The per-channel lists start empty and fill from the port and property creation
            // callbacks.
            this.antiAliasAnalogQueue = new Queue<Tuple<int[], bool[]>>();
            this._antiAliasDigitalQueue = new Queue<Tuple<int, int>>();
            this._counterValue = GetPort<long, long>(DataPortCounters.Counter);
            this._levelAdjustment = GetProperty<bool>(RuntimeBlockProperty1.Level);
            this._portValues = new List<RuntimeDataPort<double>>();
            this._starts = new List<RuntimeBlockPropertyLong>();
            this._ends = new List<RuntimeBlockPropertyLong>();
            this._minValues = new List<RuntimeBlockPropertyDouble>();
            this._maxValues = new List<RuntimeBlockPropertyDouble>();
            this._startOverflowEvents = new List<RuntimeBlockEvent>();
            this._stopOverflowEvents = new List<RuntimeBlockEvent>();
            this._startOverflowEventsFlag = new List<bool>();
            this._stopOverflowEventsFlag = new List<bool>();
            // Attaching comes last, after every queue and list exists, because the attached
            // handlers use them.
            TryGetSourceIAnalogIo();
        }
        #region IAnalogIo_VarEvents

        /// <summary>
        /// Called when a digital input event arrives
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DigitalSlotValueChangedEventArgs"/> instance containing the event data.</param>
        private void DigitalInput_ValuesChanged(object sender, DigitalSlotValueChangedEventArgs e)
        {
            Tuple<int[], bool[]> values = null;
            DoTimedOperation(() =>
            {
                // The slot update is queued in the same timed operation that peeks the oldest
                // analog reading, whose channel count the lists must cover.
                _antiAliasDigitalQueue.Enqueue(new Tuple<int, int>(e.Slot, e.CurrentBitfield));
                values = antiAliasAnalogQueue.Count > 0 ? antiAliasAnalogQueue.Peek() : null;
            });
            // A queued reading not yet covered by every per-channel list would make the run index
            // past them, so the block then waits for the lists as in AnalogInput_ValuesChanged.
            if (ListsCover(values?.Item1.Length ?? 0))
                Owner.ScheduleBlock(this);
        }
        /// <summary>
        /// Called when analog input event arrives.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AnalogValuesChangedEventArgs"/> instance containing the event data.</param>
        private void AnalogInput_ValuesChanged(object sender, AnalogValuesChangedEventArgs e)
        {
            // The event's arrays are copied into new arrays, so the queued reading holds its own
            // values.
            var currentValues = new int[e.CurrentValues.Length];
            var valuesChanged = new bool[e.IsValueChanged.Length];
            e.CurrentValues.CopyTo(currentValues, 0);
            e.IsValueChanged.CopyTo(valuesChanged, 0);
            // A reading whose value and flag arrays differ in length is discarded, and RunInternal
            // relies on this when it indexes both by i.
            if (currentValues.Length != valuesChanged.Length) return;

            DoTimedOperation(() =>
                antiAliasAnalogQueue.Enqueue(new Tuple<int[], bool[]>(currentValues, valuesChanged)));
            
            // The reading stays queued either way, but scheduling only happens when every per-channel
            // list covers every channel, so the run is not triggered before the ranges exist.
            if (ListsCover(currentValues.Length))
                Owner.ScheduleBlock(this);
        }

        private bool ListsCover(int channels)
        {
            // True when every per-channel list has at least the given number of entries; a count
            // of 0 gives true, so a digital update with no analog reading queued always schedules.
            return _starts.Count >= channels && _ends.Count >= channels && _minValues.Count >= channels && _maxValues.Count >= channels &&
                _portValues.Count >= channels && _startOverflowEvents.Count >= channels && _stopOverflowEvents.Count >= channels;
        }
        #endregion
        #region FunctionalInterface-Handling
        /// <summary>
        /// Refreshes the inputs.
        /// </summary>
        private void RefreshInputs()
        {
            // Does nothing when no interface is attached.
            CurrentInterface?.RefreshInputs();
        }
        #endregion
        /// <summary>
        /// Is called when an interface-request is sent
        /// </summary>
        protected override void OnConnectFunctionalInterface(IAnalogIoInterface newInterface)
        {
            base.OnConnectFunctionalInterface(newInterface);
            // The base class calls this when the repository adds an interface for this target; the
            // handlers are attached here or in TryGetSourceIAnalogIo, and RefreshInputs is then
            // called on the attached interface.
            newInterface.AnalogValuesChanged += AnalogInput_ValuesChanged;
            newInterface.DigitalSlotValueChanged += DigitalInput_ValuesChanged;
            RefreshInputs();
        }
        /// <summary>
        /// Is called when interface gets freed.
        /// </summary>
        protected override void OnDisconnectFunctionalInterface(IAnalogIoInterface oldInterface)
        {
            base.OnDisconnectFunctionalInterface(oldInterface);
            // The base class has already set CurrentInterface to null when this runs, so the
            // handlers are removed from the interface passed in.
            oldInterface.AnalogValuesChanged -= AnalogInput_ValuesChanged;
            oldInterface.DigitalSlotValueChanged -= DigitalInput_ValuesChanged;
        }
        protected override void OnLiveDeviceOnline(IAnalogIoInterface onlineInterface)
        {
            // Reached when a connection-based live interface reports it is connected again.
            RefreshInputs();
        }
        /// <summary>
        /// Initializes the block.
        /// </summary>
        internal override void Initialize()
        {
            // Queued readings are trimmed to the newest of each kind before base initialization,
            // so older ones are never processed.
            DoTimedOperation(TrimAntialiasQueue);
            base.Initialize();
        }

        private void TryGetSourceIAnalogIo()
        {
            // Readings queued from the previous interface are dropped first, and its handlers are
            // removed before a new interface is chosen.
            DoTimedOperation(ClearAntialiasQueue);
            if (CurrentInterface != null)
            {
                CurrentInterface.AnalogValuesChanged -= AnalogInput_ValuesChanged;
                CurrentInterface.DigitalSlotValueChanged -= DigitalInput_ValuesChanged;
                SetNewInterface(null);
            }
            // Without an observed device or a live device, the block stays detached.
            if (ObservedDevice?.LiveDevice == null) return;
            var ioInterfaces = _functionalInterfaceProvider.GetFunctionalInterfaces(ObservedDevice.LiveDevice);
            if (ioInterfaces == null) return;
            // Only the first IAnalogIoInterface among the live device's functional interfaces is
            // attached; the loop stops there.
            foreach (var item in ioInterfaces)
            {
                var iface = item as IAnalogIoInterface;
                if (iface == null)
                    continue;
                iface.AnalogValuesChanged += AnalogInput_ValuesChanged;
                iface.DigitalSlotValueChanged += DigitalInput_ValuesChanged;
                SetNewInterface(iface);
                RefreshInputs();
                break;
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Torverex.Base.Data;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic.Args;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.Core;
using SympholightCore.Workflow.Blocks.Rdm.Engine;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Rdm.Observer
{
    using Math = System.Math;

    /// <summary>
    /// Implementation of the RDM observer run time logic. The run time logic is used to observe RDM sensor values of RDM
    /// devices in the layout. The block detects changes of the RDM sensor values of RDM devices that are available on 
    /// the path that is previously added of any device, a single device, or any device in the layout
    /// group.
    /// </summary>
    /// <seealso cref="SympholightCore.Workflow.Engine.RuntimeBlock" />
    internal sealed partial class RdmObserverBlockRunTimeLogic : RuntimeBlock
    {
        /// <summary>
        /// Two double results closer than this are treated as equal, so jitter below one millionth
        /// never produces a new output value.
        /// </summary>
        private const double ValueComparisonErrorMargin = 1e-6;

        #region IMPLEMENTATION OF THE TRIGGER RUN TIME LOGIC

        /// <summary>
        /// The concurrent queue containing all index to value pairs that are adopted during the udpate process.
        /// </summary>
        private readonly ConcurrentQueue<OutputValueSetParameter> _setValueList;

        public ReadOnlyCollection<RdmIdentifier> WatchedIdentifiers
        {
            get
            {
                lock (_identifiersToDiscover)
                {
                    // The set is copied under its lock, so callers get a snapshot that later
                    // discovery changes cannot alter while they enumerate it.
                    return _identifiersToDiscover.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Gets the PCM model manager.
        /// </summary>
        /// <value>The PCM model manager that is connected to the layout model and RDM manager and contains the latest
        /// RDM information.</value>
        internal RdmModelManager ModelManager => _identifierObserverTargets.ModelManager;

        /// <summary>
        /// Returns a string translation of the passed value.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <param name="str">The enum value to translate.</param>
        /// <returns>A literal value of that enum.</returns>
        public static string StringEnum(System.Type enumType, string str)
        {
            // A null type or value yields an empty string rather than an exception.
            if ((null != enumType) && (null != str))
            {
                var fieldInfo = enumType.GetField(str);
                // An unknown member name leaves fieldInfo null, so the raw string is returned
                // unchanged instead of throwing.
                var attrs = fieldInfo?.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute),
                    false) as System.ComponentModel.DescriptionAttribute[];

                if (attrs != null && attrs.Length > 0)
                {
                    return attrs[0].Description;
                }
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// Destroys the run-time block.
        /// </summary>
        protected override void OnDestroy()
        {
            // Handlers are detached after the base teardown so no model or discovery event can
            // schedule this block once it is destroyed.
            base.OnDestroy();
            ModelManager.RunTimeModel.RdmAttributeChanged -= RunTimeModelOnRdmAttributeChanged;
            _identifierObserverTargets.RdmDeviceLost -= IdentifierObserverTargets_RdmDeviceLost;
            _identifierObserverTargets.RdmDeviceDiscoveryEvent -= IdentifierObserverTargets_RdmDeviceDiscoveryEvent;
            DisposeObserverTargets();
        }

        /// <summary>
        /// Run's the block.
        /// </summary>
        /// <param name="initiator">The initiator.</param>
        /// <param name="initiatorDescriptor">The initiator descriptor.</param>
        /// <param name="remoteInitiator">The remote initiator.</param>
        /// <param name="waitingForBlocks">The waiting for blocks.</param>
        /// <param name="blockRequestedReschedule">if set to <c>true</c> [block requested reschedule].</param>
        /// <returns><c>true</c> if run finished okay, otherwise <c>false</c>.</returns>
        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            var retVal = true;
            // Values queued by event handlers are drained here on the scheduler thread; ports are
            // only written from this method.
            if (_setValueList.Count > 0)
            {
                try
                {
                    // Items are dequeued one at a time, so items enqueued during the loop are
                    // also handled.
                    while (_setValueList.TryDequeue(out var outputValueSetParameter))
                    {
                        var port = (RuntimeDataPort) GetInputPort(RuntimeIdOutputValueOut
                                                                  + outputValueSetParameter.Index);

                        // Update the cache and remove the attribute if in the cache list.
                        UpdateCache(outputValueSetParameter);

                        double valueD;
                        // Numeric values are scaled and range-checked before output; anything else
                        // goes out as the raw object.
                        if (ConvertValueAsDouble(outputValueSetParameter.Index, outputValueSetParameter.Value,
                                                 outputValueSetParameter.Min,
                                                 outputValueSetParameter.Max,
                                                 outputValueSetParameter.ValuePrefix,
                                                 out valueD))
                        {
                            port.SetValueFromOwner(this, valueD);
                        }
                        else
                        {
                            var value = outputValueSetParameter.Value;

                            // Enum values are sent as their Description text when one exists,
                            // otherwise as the member name.
                            if (value.GetType().IsEnum)
                            {
                                value =
                                    StringEnum(value.GetType(),
                                        value.ToString());
                            }

                            port.SetValueFromOwner(this, value);
                        }
                    }
                }

                catch (Exception)
                {
                    // A failure on one item abandons the remaining items of this batch, because
                    // the queue is still cleared afterwards.
                    retVal = false;
                }
                finally
                {
                    // clear the value list if updating the ports failed.
                    if (!retVal)
                    {
                        ConcurrentQueueExtensions.Clear(_setValueList);
                    }
                }
            }

            // Only one discovery change is handled per run, so each found or lost device gets its
            // own identifier update and pulse.
            if (_rdmValueRecovered.TryDequeue(out var tuple))
            {
                UpdateConnectedOutputPort(tuple.Item1);

                // Change the Start/Stop outputs
                switch (tuple.Item2)
                {
                    case DiscoveryState.Discovered:
                        _startPulse.Start();
                        break;
                    case DiscoveryState.Lost:
                        _stopPulse.Start();
                        break;
                }
            }

            // While discovery changes remain queued, the run asks to be rescheduled and reports
            // success even if the value update failed.
            blockRequestedReschedule = !_rdmValueRecovered.IsEmpty;
            if (blockRequestedReschedule)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Updates the output value cache. This removes the index from the cache to reset it to its default value.
        /// This is done if a RDM attribute is updated.
        /// </summary>
        /// <param name="index">The index of the element cache to be removed.</param>
        private void UpdateCache(int index)
        {
            // Negative indices are ignored, and indices beyond the cache size are skipped, so a
            // stale index never throws.
            if (index < 0)
            {
                return;
            }

            lock (_outputValueCache)
            {
                if (index < _outputValueCache.Count)
                {
                    // Replacing the entry with a fresh model resets the running sum, event count
                    // and minimum and maximum for that output.
                    _outputValueCache[index] = new RdmObserverOutputValueCacheModel();
                }
            }
        }

        /// <summary>
        /// Resizes the output value caches to the number of input items.
        /// </summary>
        /// <param name="numInputItems">The number of input items.</param>
        private void ResizeOutputValueCaches(int numInputItems)
        {
            // A negative count is clamped to zero, which empties the cache.
            if (numInputItems < 0)
            {
                numInputItems = 0;
            }

            lock (_outputValueCache)
            {
                // Check whether we need to reduce its number of elemnts.
                if (_outputValueCache.Count > numInputItems)
                {
                    // Entries are removed from the end so the surviving indices keep their
                    // statistics; for example, shrinking from 5 to 3 removes indices 4 and 3.
                    var newCount = _outputValueCache.Count - numInputItems;
                    var firstIndex = _outputValueCache.Count - newCount;
                    for (var i = _outputValueCache.Count - 1; i >= firstIndex; i--)
                    {
                        _outputValueCache.RemoveAt(i);
                    }

                    return;
                }

                // Check if there are more cache items required.
                if (_outputValueCache.Count < numInputItems)
                {
                    // New entries are appended with default state; existing entries are left
                    // untouched.
                    var count = numInputItems - _outputValueCache.Count;
                    var startCount = _outputValueCache.Count;
                    for (var index = _outputValueCache.Count; index < startCount + count; index++)
                    {
                        _outputValueCache.Add(new RdmObserverOutputValueCacheModel());
                    }
                }
            }
        }

        /// <summary>
        /// Handles the RdmDevicesCollectionChanged event of the LayoutGroupManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void IdentifierCollection_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            lock (_identifiersToDiscover)
            {
                // The whole set is rebuilt from the manager on every change instead of applying
                // the change delta, so it always mirrors the group's current identifiers.
                _identifiersToDiscover.Clear();
                _identifiersToDiscover.UnionWith(_selectedLayoutGroupManager.Identifiers);
            }
        }

        /// <summary>
        /// Sets the connected output port to the identifier of the device that was found or lost.
        /// </summary>
        /// <param name="identifier">The identifier of the device.</param>
        private void UpdateConnectedOutputPort(RdmIdentifier identifier)
        {
            var port = (RuntimeDataPort<string>) GetInputPort(RuntimeIdOutputIdentifier);
            var value = identifier.ToString();

            // Writing only on a real change avoids a downstream update when the same device is
            // reported again.
            if (port.CurrentValue != value)
            {
                port.SetValueFromOwner(this, value);
            }
        }

        /// <summary>
        /// Dispatches a found or lost identifier to the handling of the observed target.
        /// </summary>
        /// <param name="sender">The identifier that was found or lost.</param>
        /// <param name="monitorBlockTarget">A value indicating whether the observing is called for any or single
        /// target.</param>
        /// <param name="discoveryState">A value indicating whether the monitor found the sensor or lost the
        /// sensor.</param>
        private void IterateMonitorTargetFoundOrLost(RdmIdentifier sender,
            RdmObserverBlockTarget monitorBlockTarget,
            DiscoveryState discoveryState)
        {
            // Target modes other than these three are ignored silently.
            switch (monitorBlockTarget)
            {
                case RdmObserverBlockTarget.Any:
                    IdentifierAnyFoundOrLost(sender, discoveryState);
                    break;

                case RdmObserverBlockTarget.SingleDevice:
                    IdentifierSingleFoundOrLost(sender, discoveryState);
                    break;

                case RdmObserverBlockTarget.LayoutGroup:
                    MonitorGroupFoundOrLost(sender, discoveryState);
                    break;
            }
        }

        /// <summary>
        /// Monitors the any found or lost.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="discoveryState">A value indicating whether the identifier was discovered or lost.</param>
        private void IdentifierAnyFoundOrLost(RdmIdentifier sender, DiscoveryState discoveryState)
        {
            // A Lost event is always queued, even for an identifier that was never recorded as
            // observed.
            var schedule = true;

            lock (_identifiersObserved)
            {
                switch (discoveryState)
                {
                    case DiscoveryState.Discovered:
                        // A repeated discovery of an already observed identifier is not queued
                        // again, so the start pulse fires once per device.
                        schedule = !_identifiersObserved.Contains(sender);
                        _identifiersObserved.Add(sender);
                        break;

                    case DiscoveryState.Lost:
                        _identifiersObserved.Remove(sender);
                        break;
                }
            }

            if (schedule)
            {
                // The queue is handled one entry per run in RunInternal, which reschedules until
                // it is empty.
                _rdmValueRecovered.Enqueue(new Tuple<RdmIdentifier, DiscoveryState>(sender, discoveryState));

                // Trigger the scheduling.
                Owner.ScheduleBlock(this);
            }
        }

        private void MonitorGroupFoundOrLost(RdmIdentifier sender, DiscoveryState discoveryState)
        {
            // Unlike the Any mode, only identifiers known to the model manager are passed on.
            if (ModelManager.Contains(sender))
            {
                var schedule = true;

                lock (_identifiersObserved)
                {
                    switch (discoveryState)
                    {
                        case DiscoveryState.Discovered:
                            schedule = !_identifiersObserved.Contains(sender);
                            _identifiersObserved.Add(sender);
                            break;

                        case DiscoveryState.Lost:
                            _identifiersObserved.Remove(sender);
                            break;
                    }
                }

                if (schedule)
                {
                    _rdmValueRecovered.Enqueue(new Tuple<RdmIdentifier, DiscoveryState>(sender, discoveryState));

                    // Trigger the scheduling.
                    Owner.ScheduleBlock(this);
                }
            }
        }

        /// <summary>
        /// Processes a changed RDM attribute for all observed ports.
        /// </summary>
        /// <param name="e">The <see cref="RdmModelAttributeChangedEventArgs"/> instance containing the event data.</param>
        /// <param name="portCount">The number of input items that are present.</param>
        private void RunTimeModelOnRdmAttribute(RdmModelAttributeChangedEventArgs e, int portCount)
        {
            // Events without a fixture identifier are not filtered out here, but
            // ScheduleOutputValueSetEvent queues nothing for them.
            RdmIdentifier? sourceDevice = e.ModelElementId.ToFixtureIdentifier();
            if (sourceDevice.HasValue && !ModelManager.Contains(sourceDevice.Value))
            {
                // It is fine if the returning event does not belong to any registered RDM device of 
                // the observer block, so skip handling this event further.
                return;
            }

            // Retrieving the value of the RDM attribute that has changed
            var newValue = e.ModelElement.GetCurrentValue();

            // Create a flag that indicates that an event has to be scheduled, as part of the updates,
            // a change was recognized.
            var changeManaged = false;

            lock (_outputValueCache)
            {
                for (var index = 0; index < portCount; index++)
                {
                    var filterPortValue =
                        GetProperty(string.Format(PropertyIdNameFormatForCurrentIndex, RuntimeIdInputFilter, index)) as
                            RuntimeStringProperty;

                    // A missing filter or value property ends the handling of every later index
                    // too, and also skips the final ScheduleBlock call for changes already queued.
                    if (filterPortValue == null)
                    {
                        return;
                    }

                    var inputPortValue =
                        GetProperty(string.Format(PropertyIdNameFormatForCurrentIndex, RuntimeIdInputValue, index)) as
                            RuntimeStringProperty;

                    if (inputPortValue == null)
                    {
                        return;
                    }

                    // Mapping the input filter string to a source RDM device,
                    // and if successful, then also to an RDM parameter (or RDM sensor value).
                    if (RdmObserverParsablePathModel.ConvertPathHintToStructuredFormat(filterPortValue.Value,
                        out RdmObserverParsablePathModel observerParsablePath))
                    {
                        var elementIndexSuffix =
                            observerParsablePath.Index >= 0
                                ? string.Format(PropertyIdNameFormatForElementIndex, observerParsablePath.Index)
                                : string.Empty;

                        // Check the input path to confirm whether the event corresponds to the current element, and 
                        // also to the current attribute (or value) by textual match.
                        if ((Enum.GetName(typeof(RdmParameterId), observerParsablePath.RdmParameterId) +
                             elementIndexSuffix).Contains(e.Parent.Identifier)
                            && inputPortValue.Value.Contains(e.ModelElement.Identifier))
                        {
                            // Updates the output value within the cache structure.
                            if (newValue is IComparable && ConvertValueToDouble(newValue))
                            {
                                try
                                {
                                    var currentValue = Convert.ToDouble(newValue);
                                    var evaluationMethodPort =
                                        GetProperty(
                                            string.Format(PropertyIdNameFormatForCurrentIndex,
                                                RuntimeIdEvaluationMethod,
                                                index)) as RuntimeValueProperty<RdmObserverValueSource>;

                                    if (evaluationMethodPort != null)
                                    {
                                        switch (evaluationMethodPort.Value)
                                        {
                                            case RdmObserverValueSource.Average:

                                                // Before the first event the previous average is -1,
                                                // so the first sample is always output unless it is
                                                // also -1. For example, samples 2 and 4 give
                                                // averages 2 then 3.
                                                var lastAverageValue = _outputValueCache[index].NoOfEvents <= 0
                                                    ? -1
                                                    : _outputValueCache[index].PreviousRunningSum /
                                                      _outputValueCache[index].NoOfEvents;
                                                ++_outputValueCache[index].NoOfEvents;

                                                // Output the average value.
                                                _outputValueCache[index].PreviousRunningSum += currentValue;
                                                var averageValue = _outputValueCache[index].NoOfEvents <= 0
                                                    ? -1
                                                    : _outputValueCache[index].PreviousRunningSum /
                                                      _outputValueCache[index].NoOfEvents;

                                                // Set the average value if different from the last average value 
                                                // (error margin 1e-6).
                                                if (Math.Abs(averageValue - lastAverageValue) >
                                                    ValueComparisonErrorMargin)
                                                {
                                                    ScheduleOutputValueSetEvent(e.ModelElement, index, sourceDevice,
                                                        averageValue);

                                                    changeManaged = true;
                                                }

                                                break;

                                            case RdmObserverValueSource.Change:

                                                // PreviousValue starts at the cache model's default,
                                                // so a first value equal to that default is not
                                                // output.
                                                if (Math.Abs(currentValue -
                                                             _outputValueCache[index].PreviousValue) <=
                                                    ValueComparisonErrorMargin)
                                                {
                                                    // Do nothing if the value is identical to the last value.
                                                    break;
                                                }

                                                _outputValueCache[index].PreviousValue = currentValue;

                                                // Set the current value if different from the last value (margin 1e-6).
                                                ScheduleOutputValueSetEvent(e.ModelElement, index, sourceDevice,
                                                    _outputValueCache[index].PreviousValue);

                                                changeManaged = true;

                                                break;

                                            case RdmObserverValueSource.Maximum:

                                                // The starting MaxValueFound of the cache model sets
                                                // the floor; values that never exceed it produce no
                                                // output.
                                                var newHighest =
                                                    Math.Max(currentValue, _outputValueCache[index].MaxValueFound);
                                                if (Math.Abs(newHighest - _outputValueCache[index].MaxValueFound) <=
                                                    ValueComparisonErrorMargin)
                                                {
                                                    // Do nothing if the newly determined highest value is identical to 
                                                    // the last value within the given margin.
                                                    break;
                                                }

                                                _outputValueCache[index].MaxValueFound = newHighest;

                                                // Set the new highest value.
                                                ScheduleOutputValueSetEvent(e.ModelElement, index, sourceDevice,
                                                    _outputValueCache[index].MaxValueFound);

                                                changeManaged = true;

                                                break;

                                            case RdmObserverValueSource.Minimum:

                                                // The starting MinValueFound of the cache model sets
                                                // the ceiling; values that never drop below it
                                                // produce no output.
                                                var newLowest = Math.Min(currentValue,
                                                    _outputValueCache[index].MinValueFound);
                                                if (Math.Abs(newLowest - _outputValueCache[index].MinValueFound) <=
                                                    ValueComparisonErrorMargin)
                                                {
                                                    // Do nothing if the newly determined lowest value is identical to 
                                                    // the last value within the given margin.
                                                    break;
                                                }

                                                _outputValueCache[index].MinValueFound = newLowest;

                                                // Set the new lowest value.
                                                ScheduleOutputValueSetEvent(e.ModelElement, index, sourceDevice,
                                                    _outputValueCache[index].MinValueFound);

                                                changeManaged = true;

                                                break;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // do nothing
                                }
                            }
                            else
                            {
                                // Non-numeric values and enums pass through on every event with no
                                // change detection.
                                ScheduleOutputValueSetEvent(e.ModelElement, index, sourceDevice, newValue);

                                changeManaged = true;
                            }
                        }
                    }
                }
            }

            // The block is scheduled once per event, no matter how many indices matched.
            if (changeManaged)
            {
                Owner.ScheduleBlock(this);
            }
        }

        private void UpdateOutputValues(int portCount)
        {
            // This pushes the current attribute value for a single port index of every connected
            // device, one queued entry per device.
            foreach (var monitoredRdmIdentifier in ModelManager.RunTimeModel.Identifiers)
            {
                foreach (var topologyElement in
                    ModelManager.RunTimeModel.FindTopologyElements(monitoredRdmIdentifier))
                {
                    if (!topologyElement.IsConnected)
                    {
                        continue;
                    }

                    var stateChanged = false;

                    // Find the RDM attribute that has changed
                    var filterPortValue = GetProperty(RuntimeIdInputFilter + portCount)?.Value as string;

                    if (filterPortValue != null)
                    {
                        if (!RdmObserverParsablePathModel.ConvertPathHintToStructuredFormat(filterPortValue,
                                out RdmObserverParsablePathModel observerParsablePath))
                        {
                            // An unparsable filter stops the whole scan, not just this topology
                            // element.
                            return;
                        }

                        var elementIndexSuffix = observerParsablePath.Index >= 0
                            ? string.Format(PropertyIdNameFormatForElementIndex, observerParsablePath.Index)
                            : string.Empty;

                        // Check if the element can be found within the current RDM device model.
                        var rdmElement = topologyElement.GetElement(Enum.GetName(
                            typeof(RdmParameterId), observerParsablePath.RdmParameterId) + elementIndexSuffix);
                        if (null != rdmElement)
                        {
                            var valueFilterPortString =
                                GetProperty(RuntimeIdInputValue + portCount)?.Value as string;

                            // If the lookup of the specified RDM attribute is successful, then update the port value.
                            if (valueFilterPortString != null)
                            {
                                var rdmAttributeBase = rdmElement.GetAttribute(valueFilterPortString);

                                if (null != rdmAttributeBase)
                                {
                                    ScheduleOutputValueSetEvent(rdmAttributeBase, portCount,
                                        topologyElement.RdmModelElementId.ToFixtureIdentifier());

                                    stateChanged = true;
                                }
                            }
                        }
                    }

                    if (stateChanged)
                    {
                        Owner.ScheduleBlock(this);
                    }
                }
            }
        }

        private void ScheduleOutputValueSetEvent(RdmAttributeBase rdmAttribute, int index,
            RdmIdentifier? sourceDeviceIdentifier,
            object newValue = null)
        {
            var prefix = RdmSensorPrefix.None;

            // Retrieve the prefix of the RDM sensor value from the definition of the same sensor.
            if (rdmAttribute.Parent.Identifier.Contains("Element[0]"))
            {
                if (rdmAttribute.Parent.GetAttribute(RdmAttributeId.SensorNumber) is RdmAttribute<byte>
                    sensorNumberAttribute)
                {
                    // The sensor number chooses which SensorDefinition element holds the value
                    // prefix.
                    if (rdmAttribute.Parent.Parent.GetElement(string.Format("{0}/Element[{1}]",
                                RdmParameterId.SensorDefinition, sensorNumberAttribute.Value))
                            ?.GetAttribute(RdmAttributeId.SensorValuePrefix)
                        is RdmAttribute<RdmSensorPrefix> valuePrefixAttributeBase)
                    {
                        prefix = valuePrefixAttributeBase.Value;
                    }
                }
            }

            // Retrieve the minimum and maximum limits of the current index.
            var minPort = (RuntimeDoubleProperty) GetProperty(RdmObserverBlockRunTimeLogic.RuntimeIdInputMin + index);
            var maxPort = (RuntimeDoubleProperty) GetProperty(RdmObserverBlockRunTimeLogic.RuntimeIdInputMax + index);

            // Values without a source device identifier are dropped, so they never reach an output
            // port.
            if (sourceDeviceIdentifier.HasValue)
            {
                _setValueList.Enqueue(new OutputValueSetParameter(index,
                    sourceDeviceIdentifier.Value,
                    newValue ?? rdmAttribute.GetCurrentValue(), prefix,
                    minPort?.Value,
                    maxPort?.Value));
            }
        }

        /// <summary>
        /// Converts the RDM sensor value into the native value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="sensorValueObject">The sensor value object.</param>
        /// <param name="minPort">The minimum port in the event the sensor exceeds its limit to the low side.</param>
        /// <param name="maxPort">The maximum port in the event the sensor exceeds its limit to the high side.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="valueD">The double resulting output value.</param>
        /// <returns>A value indicating whether the conversion is successful.</returns>
        private bool ConvertValueAsDouble(int index, object sensorValueObject,
            double? minPort, double? maxPort, RdmSensorPrefix scaleFactor, out double valueD)
        {
            // NaN stays in valueD whenever false is returned.
            valueD = double.NaN;

            if (sensorValueObject is IComparable && ConvertValueToDouble(sensorValueObject))
            {
                try
                {
                    // The prefix scale factor is applied before the limit checks, so Min and Max
                    // are compared against the scaled value.
                    valueD = Convert.ToDouble(sensorValueObject);

                    // Scale the double value.
                    valueD *= scaleFactor.ToScaleFactor();

                    // Signal a value below the minimum.
                    if (minPort.HasValue && minPort.Value.CompareTo(valueD) > 0)
                    {
                        ((RuntimePulsePort) GetInputPort(RuntimeIdOutputOutOfRange + index)).Start();
                    }

                    // Signal a value above the maximum.
                    if (maxPort.HasValue && maxPort.Value.CompareTo(valueD) < 0)
                    {
                        ((RuntimePulsePort) GetInputPort(RuntimeIdOutputOutOfRange + index)).Start();
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// An immutable snapshot of one output update, passed from the event threads to the
        /// scheduler run through _setValueList.
        /// </summary>
        private sealed class OutputValueSetParameter
        {
            private readonly int _index;
            private readonly RdmIdentifier _sourceDevice;
            private readonly object _value;
            private readonly RdmSensorPrefix _valuePrefix;
            private readonly double? _min;
            private readonly double? _max;

            public OutputValueSetParameter(int index, RdmIdentifier sourceDevice, object value,
                RdmSensorPrefix valuePrefix = RdmSensorPrefix.None, double? min = null, double? max = null)
            {
                _index = index;
                _sourceDevice = sourceDevice;
                _value = value;
                _valuePrefix = valuePrefix;
                _min = min;
                _max = max;
            }

            public int Index => _index;

            public RdmIdentifier SourceDevice => _sourceDevice;

            public object Value => _value;

            public RdmSensorPrefix ValuePrefix => _valuePrefix;

            public double? Min => _min;

            public double? Max => _max;
        }

        /// <summary>
        /// The state of an identifier reported by the discovery.
        /// </summary>
        private enum DiscoveryState
        {
            Lost = 0,
            Discovered = 1,
        }
        #endregion IMPLEMENTATION OF THE TRIGGER RUN TIME LOGIC

        #region PRIVATE VARIABLES

        /// <summary>
        /// The RDM manager that provides the RDM model and the discovery events.
        /// </summary>
        private readonly SympholightRdmManager _identifierObserverTargets;

        /// <summary>
        /// The layout model.
        /// </summary>
        private readonly LayoutModel _layoutModel;

        /// <summary>
        /// The layout group manager that is used by the RDM observer block.
        /// </summary>
        private RdmLayoutGroupManager _selectedLayoutGroupManager;

        /// <summary>
        /// A concurrent collection that enqueues input RDM sensor events.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<RdmIdentifier, DiscoveryState>>
            _rdmValueRecovered;

        /// <summary>
        /// A list of monitors that are currently observed.
        /// </summary>
        private readonly HashSet<RdmIdentifier> _identifiersObserved;

        /// <summary>
        /// The layout group proxy manager.
        /// </summary>
        private readonly RdmObserverBlockUpdaterManager _pcmLayoutGroupProxies;

        /// <summary>
        /// A cache of the previous RDM sensor values.
        /// </summary>
        private readonly List<RdmObserverOutputValueCacheModel> _outputValueCache;

        /// <summary>
        /// The pulse output that is triggered when a device is lost.
        /// </summary>
        private readonly RuntimePulsePort _stopPulse;

        /// <summary>
        /// The pulse output that is triggered when a device is discovered.
        /// </summary>
        private readonly RuntimePulsePort _startPulse;

        /// <summary>
        /// A list of available devices.
        /// </summary>
        /// <remarks>There is no available RDM broadcast to discover a list of RDM devices.
        /// The RDM observer however has to indicate three states, i.e. Start which indicates the
        /// start of an update cycle, Stop which indicates the end of an update cycle, which usually is
        /// the last query in the batch done to updates the sensor values. There has to be a third 
        /// event to discover/cease devices (or elements of layout groups) to maintain which devices are available on run-time.
        ///
        /// Each Rdm query in the pcm model. raises a RDM_ATTRIBUTE_CHANGED event, regardless of whether
        /// the response from the RDM device can be interpreted or not, or whether the device responds 
        /// or does not respond to the query. This behavior can be modified. During run-time, if the  RDM 
        /// device responds to the query and produces a valid response, then the topologyElement.IsConnected
        /// is set to true, and vice versa.</remarks>
        private readonly HashSet<RdmIdentifier> _identifiersToDiscover;

        #endregion PRIVATE VARIABLES


        #region LAYOUT GROUP MANAGEMENT

        /// <summary>
        /// Initializes the attributes that are used to observe 
        /// </summary>
        /// <param name="layoutGroup"></param>
        private void InitializeObserverTargets(LayoutGroup layoutGroup)
        {
            // Initialize the PCM model manager that is used to monitor devices within the group layout.
            _pcmLayoutGroupProxies.InitializeInteractiveCollection(layoutGroup, out _selectedLayoutGroupManager);
            // Attach to the device manager changed event.
            if (_selectedLayoutGroupManager != null)
            {
                _selectedLayoutGroupManager.Identifiers.CollectionChanged += IdentifierCollection_CollectionChanged;
                _selectedLayoutGroupManager.Reset();
            }
        }

        private void DisposeObserverTargets()
        {
            if (_selectedLayoutGroupManager == null)
            {
                return;
            }

            _selectedLayoutGroupManager.Identifiers.CollectionChanged -= IdentifierCollection_CollectionChanged;

            _pcmLayoutGroupProxies.DisposeInteractiveCollection(ref _selectedLayoutGroupManager);

            lock (_identifiersToDiscover)
            {
                _identifiersToDiscover.Clear();
            }
        }
        #endregion LAYOUT GROUP MANAGEMENT

        private static bool ConvertValueToDouble(object value)
        {
            // Check if the value is an enumeration.
            if (value.GetType().IsEnum)
            {
                return false;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                    return true;
                case TypeCode.SByte:
                    return true;
                case TypeCode.UInt16:
                    return true;
                case TypeCode.UInt32:
                    return true;
                case TypeCode.UInt64:
                    return true;
                case TypeCode.Int16:
                    return true;
                case TypeCode.Int32:
                    return true;
                case TypeCode.Int64:
                    return true;
                case TypeCode.Decimal:
                    return true;
                case TypeCode.Double:
                    return true;
                case TypeCode.Single:
                    return true;
                // Boolean, Char, String and other types are not numeric here and go out unchanged.
                default:
                    return false;
            }
        }
    }
}

/*
 * Collects RDM attribute changes and device add/remove events from event handlers into two
 * concurrent queues, then drains them when the workflow owner schedules the block. Attribute
 * changes are matched against each observer's parameter and category settings in
 * OnRdmAttributeChanged. Depending on the observer's value source, a numeric value is aggregated
 * in the DeviceData entry at that observer's index (average, change, maximum or minimum), then
 * queued by outputValueCI together with its sensor prefix and limits. Device changes go through
 * deviceWork, which queues each Added identifier once while it stays in scope. RunInternal sends
 * queued values on indexed output ports, scaling and range-checking numbers, then handles one
 * device change per run and asks to be rescheduled while more remain. Connecting a group takes a
 * shared, reference-counted updater from the cache and mirrors its identifier collection into
 * _ConnectedIdentifiers.
 */
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

using Torverex.Base.Data;
using Torverex.Contracts.Internal.Rdm;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    using Math = System.Math;

    /// <summary>
    /// Executes in response to rdm attribute changes and device discovery.
    /// </summary>
    internal sealed partial class RdmObserverBlock : RuntimeBlock
    {
        /// <summary>
        /// Returns a list of the currently discovered rdm device identifiers in the connected layout group.
        /// </summary>
        [Browsable(false)]
        public ReadOnlyCollection<RdmIdentifier> ConnectedFixtureIdentifiers
        {
            get
            {
                // Uses the same lock as Identifiers_CollectionChanged and
                // disconnectFixtureManager, and returns a copied list, so callers can enumerate it
                // without holding the lock.
                lock (_ConnectedIdentifiers)
                {
                    return _ConnectedIdentifiers.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Gets the rdm model manager.
        /// </summary>
        internal RdmModelManager RdmModelManager { get { return _rdmManager.ModelManager; } }

        /// <summary>
        /// Gets the attribute description.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static String GetAttributeDescription( Type type, string attributeName )
        {
            // A null type or name gives an empty string, and a name with no matching public field
            // or no DescriptionAttribute gives the name itself. For example, an enum member marked
            // [Description("Low")] gives "Low", and an unmarked member gives its own name.
            if ( null != type && attributeName != null )
            {
                FieldInfo mi = type.GetField( attributeName );
                // GetCustomAttributes with an attribute type returns an array of that type, so the
                // cast succeeds. A missing field leaves mi null, and custAttr is then null too.
                object[] custAttr = mi?.GetCustomAttributes( typeof( DescriptionAttribute ), false ) as DescriptionAttribute[];
                if ( custAttr != null && custAttr.Length > 0 )
                {
                    return ((DescriptionAttribute)custAttr[0]).Description;
                }
                return attributeName;
            }
            return String.Empty;
        }

        /// <summary>
        /// Called when block destruction is signaled.
        /// </summary>
        protected override void OnDestroy()
        {
            // Base cleanup runs first, then the three event handlers are detached so no new work
            // is queued, and finally the shared updater is released.
            base.OnDestroy();

            RdmModelManager.RunTimeModel.RdmAttributeChanged -= this.OnRdmAttributeChanged;
            _rdmManager.RdmDeviceLost -= this.RdmManager_RdmDeviceLost;
            _rdmManager.RdmDeviceDiscoveryEvent -= this._rdmManager_RdmDeviceDiscoveryEvent;

            this.disconnectFixtureManager();
        }

        /// <summary>
        /// Executes the logic associated with this block.
        /// </summary>
        /// <param name="initiator">Run-time port or block responsible for initiating execution.</param>
        /// <param name="initiatorDescriptor">Object that contains information about block execution.</param>
        /// <param name="waitingForBlocks">Block run-time ports that this instance is waiting for send events.</param>
        /// <param name="blockRequestedReschedule">Specified whether this instance can be rescheduled immediately.</param>
        /// <returns>True if block execution is completed; false to signal another execution request.</returns>
        protected override bool RunInternal( object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule )
        {
            // Execution never waits on other blocks.
            waitingForBlocks = null;

            // Stays true unless sending a queued value throws.
            bool valueSent = true;

            if ( _valueQueue.Count > 0 )
            {
                try
                {
                    // Values are dequeued one at a time, so values added during this loop are
                    // sent in the same run.
                    ValueChangeEvent evt;
                    while ( _valueQueue.TryDequeue(out evt) )
                    {
                        // The port name is "ValueOutput " followed by the observer index, for
                        // example "ValueOutput 2".
                        RuntimeDataPort valuePort = this.GetPort("ValueOutput " + evt.Index.ToString()) as RuntimeDataPort;

                        this.outputValueValid(evt);
                        double clampedValue;
                        // A numeric value is scaled by its sensor prefix and checked against Min
                        // and Max before being sent as a double. A non-numeric value, or any
                        // failure, returns false and the raw value is sent instead.
                        if ( tryClampValue(evt.Index, evt.Value, evt.Min, evt.Max, evt.ValuePrefix, out clampedValue) )
                        {
                            valuePort.SetValueFromOwner(this, clampedValue);
                        }
                        else
                        {
                            // Fall back to a string conversion for presentation.
                            object value = evt.Value;
                            // An enum value is replaced by its Description text or member name.
                            // Any other non-numeric object is sent unchanged.
                            if ( value.GetType().IsEnum )
                            {
                                value = GetAttributeDescription(value.GetType(), value.ToString());
                            }

                            valuePort.SetValueFromOwner(this, value);
                        }
                    }
                }
                catch ( System.Exception )
                {
                    // An exception stops the drain at the event that failed.
                    valueSent = false;
                }
                finally
                {
                    // After a failure, the values still queued are discarded, so they are never
                    // sent in a later run.
                    if ( valueSent == false )
                        _valueQueue.Clear();
                }
            }

            // At most one device change is handled per run. Any others are picked up through the
            // reschedule request below.
            Tuple<RdmIdentifier, FixtureChange> deviceChange;
            if ( this._devices.TryDequeue(out deviceChange) )
            {
                // The changed device's identifier is published before the add or remove signal
                // fires.
                this.deviceWorkCacheCI(deviceChange.Item1);

                FixtureChange change = deviceChange.Item2;
                // An addition fires the reset-filters signal and a removal fires the reset-data
                // signal.
                if ( change == FixtureChange.Added )
                {
                    this._resetFilters.Signal();
                }
                else if ( change == FixtureChange.Removed )
                {
                    this._resetDataPort.Signal();
                }
            }

            // While device changes remain queued, the block asks to be rescheduled and reports the
            // run as completed even if sending a value failed.
            blockRequestedReschedule = _devices.IsEmpty == false;
            if ( blockRequestedReschedule == true )
                valueSent = true;

            // Returns false only when sending a value threw and no device changes are left.
            return valueSent;
        }

        /// <summary>
        /// Resets the accumulated device data at the index provided.
        /// </summary>
        /// <param name="index"></param>
        private void resetDeviceFilters( int index )
        {
            // A negative or out-of-range index is ignored. Otherwise the slot gets a fresh
            // DeviceData, which drops that observer's sum, count and last, maximum and minimum
            // values.
            if ( index >= 0 )
            {
                lock (_devicedata)
                {
                    if ( index < _devicedata.Count )
                    {
                        _devicedata[index] = new DeviceData();
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the list of accumulated device data to the count provided.
        /// </summary>
        /// <param name="count"></param>
        private void setDeviceDataCount( int count )
        {
            // A negative count is treated as zero, which empties the list.
            if ( count < 0 )
                count = 0;

            lock (_devicedata)
            {
                // When shrinking, numRemain is the number of entries to remove and removeStart
                // works out to the target count. Entries are removed from the end down. For
                // example, Count 5 and count 2 give numRemain 3 and removeStart 2, so indices 4, 3
                // and 2 are removed.
                if ( _devicedata.Count > count )
                {
                    int numRemain = (_devicedata.Count - count);

                    int removeStart = (_devicedata.Count - numRemain);
                    for ( int index = (_devicedata.Count - 1); index >= removeStart; --index )
                    {
                        _devicedata.RemoveAt(index);
                    }
                }
                else if ( _devicedata.Count < count )
                {
                    // When growing, fresh entries are appended until Count equals count. For
                    // example, Count 1 and count 4 append three entries. Existing entries keep
                    // their accumulated data in both directions.
                    int addition = (count - _devicedata.Count);
                    int maximum = _devicedata.Count;

                    for ( int index = _devicedata.Count; index < (maximum + addition); ++index )
                    {
                        _devicedata.Add(new DeviceData());
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the identifier of the device that changed most recently.
        /// </summary>
        /// <param name="identifier"></param>
        private void deviceWorkCacheCI( RdmIdentifier identifier )
        {
            // The write is skipped when the port already shows the same text, so repeated changes
            // from one device do not raise redundant port updates.
            RuntimeDataPort<string> identifierPort = (RuntimeDataPort<string>)this.GetPort(OPS.K(50290));
            string identifierText = identifier.ToString();
            if ( identifierPort.CurrentValue != identifierText )
            {
                identifierPort.SetValueFromOwner(this, identifierText);
            }
        }

        /// <summary>
        /// Called when an identifier occurs in either collection.
        /// </summary>
        /// <param name="fixtureIdentifier"></param>
        /// <param name="target"></param>
        /// <param name="change"></param>
        private void deviceWork( RdmIdentifier fixtureIdentifier, RdmObserverBlockTarget target, FixtureChange change )
        {
            // Any target value other than the three handled here does nothing.
            switch ( target )
            {
                case RdmObserverBlockTarget.Any: workOnAny(fixtureIdentifier, change); break;
                case RdmObserverBlockTarget.SingleDevice: this.deviceWorkSingleDevice(fixtureIdentifier, change); break;
                case RdmObserverBlockTarget.LayoutGroup: this.deviceWorkCI(fixtureIdentifier, change); break;
            }
        }

        /// <summary>
        /// Called when an identifier occurs in this instance's selected group.
        /// </summary>
        /// <param name="fixtureIdentifier"></param>
        /// <param name="change"></param>
        private void deviceWorkCI( RdmIdentifier fixtureIdentifier, FixtureChange change )
        {
            // An identifier unknown to the model manager is dropped without being queued.
            if ( RdmModelManager.Contains(fixtureIdentifier) == true )
            {
                bool queueChange = true;

                // The set and lock are shared with workOnAny, so both modes add to and remove from
                // one scope.
                lock (_identifiersInScope)
                {
                    switch ( change )
                    {
                        case FixtureChange.Added:
                        {
                            // An Added change is queued only the first time the identifier enters
                            // the scope, so a duplicate add is ignored. A Removed change is always
                            // queued, even for an identifier that was never in scope.
                            queueChange = _identifiersInScope.Contains(fixtureIdentifier) == false;
                            _identifiersInScope.Add(fixtureIdentifier);
                        }
                        break;

                        case FixtureChange.Removed:
                        {
                            _identifiersInScope.Remove(fixtureIdentifier);
                        }
                        break;
                    }
                }

                if ( queueChange == true )
                {
                    // The change is queued before scheduling so the run triggered here will find
                    // it.
                    this._devices.Enqueue(new Tuple<RdmIdentifier, FixtureChange>(fixtureIdentifier, change));
                    Owner.ScheduleBlock(this);
                }
            }
        }

        /// <summary>
        /// Called when the selected <see cref="RdmObserverBlockTarget"/> value is "Any".
        /// </summary>
        /// <param name="fixtureIdentifier"></param>
        /// <param name="change"></param>
        private void workOnAny( RdmIdentifier fixtureIdentifier, FixtureChange change )
        {
            // Same bookkeeping as deviceWorkCI, but without checking that the model manager knows
            // the identifier.
            bool queueChange = true;

            lock (_identifiersInScope)
            {
                switch ( change )
                {
                    case FixtureChange.Added:
                    {
                        queueChange = _identifiersInScope.Contains(fixtureIdentifier) == false;
                        _identifiersInScope.Add(fixtureIdentifier);
                    }
                    break;

                    case FixtureChange.Removed:
                    {
                        _identifiersInScope.Remove(fixtureIdentifier);
                    }
                    break;
                }
            }

            if ( queueChange == true )
            {
                this._devices.Enqueue(new Tuple<RdmIdentifier, FixtureChange>(fixtureIdentifier, change));
                Owner.ScheduleBlock(this);
            }
        }

        /// <summary>
        /// Called when a device attribute has changed in the model, and determines if the attribute passes all of the filters.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="index"></param>
        /// <param name="forceAccept"></param>
        private void OnRdmAttributeChanged( RdmModelAttributeChangedEventArgs e, int index, bool forceAccept )
        {
            // Elements that do not map to a fixture identifier yield null.
            RdmIdentifier? identifier = e.ModelElementId.ToFixtureIdentifier();

            // The identifier could be null if this is a DMX fixture attribute.
            if ( identifier == null )
                return;

            // Don't accumulate changes for devices that are not in scope of this instance.
            if ( forceAccept == false && RdmModelManager.Contains(identifier.Value) == false )
                return;

            object attributeValue = e.ModelElement.GetCurrentValue();

            bool changed = false;

            // The lock is held for the whole loop, so concurrent change events update each
            // DeviceData entry one at a time.
            lock (_devicedata)
            {
                // Observers 0 to index - 1 are checked in turn. If the parameter or category
                // property is missing for any of them, the whole method returns: later observers
                // are skipped and the block is not scheduled, even for values already queued.
                for ( int n = 0; n < index; ++n )
                {
                    StringInputBlockPort parameter = this.GetProperty(string.Format("{0}{1}", OPS.K(46904), n)) as StringInputBlockPort;
                    if ( parameter == null )
                        return;

                    StringInputBlockPort category = this.GetProperty(string.Format("{0}{1}", OPS.K(47889), n)) as StringInputBlockPort;
                    if ( category == null )
                        return;

                    AttributeIdentifier dataIdentifier;
                    // An observer whose parameter text does not parse is skipped.
                    if ( AttributeIdentifier.TryParse(parameter.Value, out dataIdentifier) == false )
                        continue;

                    // A non-negative index appends a suffix such as "(3)" to the parameter name,
                    // forming the model element name to match against.
                    string dataIndex = dataIdentifier.Index >= 0
                        ? string.Format("({0})", dataIdentifier.Index)
                        : string.Empty;

                    string targetParameter = Enum.GetName(typeof(RdmParameterId), dataIdentifier.RdmParameterId) + dataIndex;
                    string targetCategory = category.Value;

                    // Both tests are substring matches: the built parameter name must contain the
                    // parent's identifier, and the category text must contain the element's
                    // identifier.
                    if ( (targetParameter.Contains(e.Parent.Identifier) != false)
                    &&   (targetCategory.Contains(e.ModelElement.Identifier) != false) )
                    {
                        EnumOutputBlockPort<RdmObserverValueSource> source;

                        // Numeric values are aggregated according to the observer's value source.
                        // Enums and other non-numeric values skip aggregation and are always
                        // emitted (see below).
                        if ( attributeValue is IComparable && isNumeric(attributeValue) == true )
                        {
                            try
                            {
                                double value = Convert.ToDouble(attributeValue);

                                double oldAverage;
                                double newAverage;

                                double changeAmount;
                                // Differences of 1e-6 or less are treated as no change and produce
                                // no output.
                                double threshold = 0.000001;

                                // If the value-source property is not an enum output port, the
                                // numeric value is dropped for this observer.
                                object port = this.GetProperty(string.Format("{0}{1}", OPS.K(48197), n));
                                if ( port is EnumOutputBlockPort<RdmObserverValueSource> )
                                {
                                    source = (EnumOutputBlockPort<RdmObserverValueSource>)port;

                                    switch ( source.Value )
                                    {
                                        case RdmObserverValueSource.Average:
                                        {
                                            // With no samples yet the old average is -1, so the
                                            // first sample is emitted unless it is within the
                                            // threshold of -1. For example, Sum 10 over Count 2
                                            // gives an old average of 5. Adding 8 makes Sum 18
                                            // over Count 3, a new average of 6, and 6 is emitted.
                                            oldAverage = _devicedata[n].Count == 0
                                                ? -1.0
                                                : _devicedata[n].Sum / _devicedata[n].Count;

                                            ++_devicedata[n].Count;
                                            _devicedata[n].Sum += value;

                                            // Count was just incremented, so it is at least 1
                                            // here.
                                            newAverage = _devicedata[n].Count == 0
                                                ? -1.0
                                                : _devicedata[n].Sum / _devicedata[n].Count;

                                            if ( Math.Abs(newAverage - oldAverage) > threshold )
                                            {
                                                this.outputValueCI(e.ModelElement, n, identifier, newAverage);
                                                changed = true;
                                            }
                                        }
                                        break;

                                        case RdmObserverValueSource.Change:
                                        {
                                            // LastValue changes only when a value is emitted.
                                            // Small steps therefore accumulate until their total
                                            // from the last emitted value exceeds the threshold.
                                            // For example, with LastValue 4, a value of 4.5 emits
                                            // 4.5.
                                            changeAmount = Math.Abs(value - _devicedata[n].LastValue);
                                            if ( changeAmount > threshold )
                                            {
                                                _devicedata[n].LastValue = value;
                                                this.outputValueCI(e.ModelElement, n, identifier, _devicedata[n].LastValue);
                                                changed = true;
                                            }
                                        }
                                        break;

                                        case RdmObserverValueSource.Maximum:
                                        {
                                            // A new maximum is emitted only when the value raises
                                            // it by more than the threshold. For example, with a
                                            // maximum of 10, the value 12 emits 12 while 9 emits
                                            // nothing.
                                            if ( Math.Abs(Math.Max(value, _devicedata[n].Maximum) - _devicedata[n].Maximum) > threshold )
                                            {
                                                _devicedata[n].Maximum = Math.Max(value, _devicedata[n].Maximum);
                                                this.outputValueCI(e.ModelElement, n, identifier, _devicedata[n].Maximum);
                                                changed = true;
                                            }
                                        }
                                        break;

                                        case RdmObserverValueSource.Minimum:
                                        {
                                            // Mirrors the maximum case: only a value that lowers
                                            // the stored minimum by more than the threshold is
                                            // emitted.
                                            if ( Math.Abs(Math.Min(value, _devicedata[n].Minimum) - _devicedata[n].Minimum) > threshold )
                                            {
                                                _devicedata[n].Minimum = Math.Min(value, _devicedata[n].Minimum);
                                                this.outputValueCI(e.ModelElement, n, identifier, _devicedata[n].Minimum);
                                                changed = true;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            catch ( Exception )
                            {
                            }
                        }
                        else
                        {
                            // Non-numeric values are queued on every matching change, with no
                            // threshold check.
                            this.outputValueCI(e.ModelElement, n, identifier, attributeValue);
                            changed = true;
                        }
                    }
                }
            }

            // The block is scheduled only if at least one observer queued a value.
            if ( changed == true )
            {
                Owner.ScheduleBlock(this);
            }
        }

        /// <summary>
        /// Submits the current attribute values of the connected members for the observer at the index provided.
        /// </summary>
        /// <param name="numObservers"></param>
        /// <param name="members"></param>
        private void sendMembersStartDiscovery( int numObservers, IEnumerable<RdmIdentifier> members )
        {
            // For each member and each of its connected topology elements, reads the parameter and
            // category for the single observer at index numObservers, and queues that attribute's
            // current value when the element and attribute exist.
            foreach ( RdmIdentifier identifier in members )
            {
                ICollection<RdmTopologyElement> devices = this.RdmModelManager.RunTimeModel.FindTopologyElements(identifier);
                foreach ( RdmTopologyElement device in devices )
                {
                    if ( device.IsConnected == true )
                    {
                        bool requestUpdate = false;

                        // A missing property, or a value that is not a string, gives null and
                        // queues nothing for this device.
                        string parameterText = this.GetProperty(string.Format("{0}{1}", OPS.K(46904), numObservers))?.Value as string;

                        if ( parameterText != null )
                        {
                            AttributeIdentifier parameterDescriptor;
                            // Unparsable parameter text returns from the whole method, so no later
                            // device or member is processed.
                            if ( AttributeIdentifier.TryParse(parameterText, out parameterDescriptor) == false )
                                return;

                            string dataIndex = parameterDescriptor.Index >= 0
                                ? string.Format("({0})", parameterDescriptor.Index)
                                : string.Empty;

                            string modelObjectID = Enum.GetName(typeof(RdmParameterId), parameterDescriptor.RdmParameterId) + dataIndex;

                            // The element name is built the same way as in OnRdmAttributeChanged:
                            // the parameter name plus an optional "(index)" suffix.
                            RdmElement element = device.GetElement(modelObjectID);
                            if ( element != null )
                            {
                                string categoryText = this.GetProperty(string.Format("{0}{1}", OPS.K(47889), numObservers))?.Value as string;

                                if ( categoryText != null )
                                {
                                    RdmAttributeBase attribute = element.GetAttribute(categoryText);

                                    if ( attribute != null )
                                    {
                                        // No value is passed, so outputValueCI reads the
                                        // attribute's current value.
                                        this.outputValueCI(attribute, numObservers, device.Id.ToFixtureIdentifier());
                                        requestUpdate = true;
                                    }
                                }
                            }
                        }

                        if ( requestUpdate == true )
                        {
                            // Scheduling happens once for each device that queued a value.
                            Owner.ScheduleBlock(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a device attribute has changed in the model, and submits the new data to the block for presentation.
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="index"></param>
        /// <param name="source"></param>
        /// <param name="attributeValue"></param>
        private void outputValueCI( RdmAttributeBase attribute, int index, RdmIdentifier? source, object attributeValue = null )
        {
            // The default prefix stays in use unless the full sensor lookup below succeeds.
            RdmSensorPrefix prefix = default(RdmSensorPrefix);

            // When the parent identifier contains the text from OPS.K(53173), a byte attribute on
            // the parent supplies a number. That number selects a sibling element, and the prefix
            // is read from that element's attribute. Any missing step leaves the default prefix.
            if ( attribute.Parent.Identifier.Contains(OPS.K(53173)) == true )
            {
                RdmAttribute<byte> sensorNumber = attribute.Parent.GetAttribute(OPS.K(53196)) as RdmAttribute<byte>;
                if ( sensorNumber != null )
                {
                    RdmElement parent = attribute.Parent.Parent.GetElement(string.Format(OPS.K(53213), OPS.K(53228), sensorNumber.Value));
                    RdmAttribute<RdmSensorPrefix> prefixAttr = parent?.GetAttribute(OPS.K(53261)) as RdmAttribute<RdmSensorPrefix>;

                    if ( prefixAttr != null )
                    {
                        prefix = prefixAttr.Value;
                    }
                }
            }

            // These per-index float properties become the event's Min and Max, in that order. A
            // missing property gives a null limit.
            FloatOutputBlockPort expand = (FloatOutputBlockPort)this.GetProperty(OPS.K(48407) + index.ToString());
            FloatOutputBlockPort collapse = (FloatOutputBlockPort)this.GetProperty(OPS.K(48682) + index.ToString());

            // Values without a fixture identifier are dropped. When no value is passed, the
            // attribute's current value is read at enqueue time.
            if ( source.HasValue )
            {
                _valueQueue.Enqueue(new ValueChangeEvent(index, source.Value, attributeValue == null ? attribute.GetCurrentValue() : attributeValue, prefix, expand?.Value, collapse?.Value));
            }
        }

        /// <summary>
        /// Converts a numeric value to its scaled form, and signals when it lies outside the specified range.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <param name="pothole"></param>
        /// <param name="quantity"></param>
        /// <param name="scale"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool tryClampValue( int index, object value, double? pothole, double? quantity, RdmSensorPrefix scale, out double result )
        {
            // Every false return leaves result as NaN.
            result = double.NaN;

            // Values that are not IComparable or not numeric (enums included) return false, so the
            // caller sends the raw value.
            if ( (value is IComparable) == false || !isNumeric(value) )
            {
                return false;
            }

            try
            {
                result = Convert.ToDouble(value);

                // For example, if the prefix's scale factor were 0.001, a raw value of 250 would
                // become 0.25.
                result = result * scale.ToScaleFactor();

                // pothole acts as the lower limit and quantity as the upper. A null limit makes
                // its lifted comparison false, so it never signals. Out-of-range values are
                // signalled but not altered, and true is still returned so the scaled value is
                // sent.
                if ( pothole != null || quantity != null )
                {
                    if ( pothole?.CompareTo(result) > 0 )
                    {
                        // The port names carry the observer index, for example "ValueTooLowEvent
                        // 0". If a lookup or signal throws, the catch returns false and the caller
                        // sends the unscaled raw value.
                        MessageSignal lowersignal = (MessageSignal)this.GetPort($"ValueTooLowEvent {index}");
                        lowersignal.Signal();
                    }

                    if ( quantity?.CompareTo(result) < 0 )
                    {
                        MessageSignal uppersignal = (MessageSignal)this.GetPort($"ValueTooHighEvent {index}");
                        uppersignal.Signal();
                    }
                }
            }
            catch ( Exception )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called when the selected group context has been changed, to cause fixtures to be discovered again.
        /// </summary>
        /// <param name="selGroup"></param>
        private void connectFixtureManager( LayoutGroup selGroup )
        {
            // Blocks watching the same group share one cached updater, and each call adds a
            // reference. A null group leaves _CurrentIdentifier null and nothing is started.
            _fixtureMgrManager.Get(selGroup, out this._CurrentIdentifier);

            if ( this._CurrentIdentifier != null )
            {
                ((INotifyCollectionChanged)this._CurrentIdentifier.Identifiers).CollectionChanged += this.Identifiers_CollectionChanged;
                this._CurrentIdentifier.StartAll();
            }
        }

        /// <summary>
        /// Called when the underlying list of fixtures in the connected group has been changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Identifiers_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // The whole set is rebuilt from the updater's current identifiers, ignoring the
            // event's delta.
            lock (_ConnectedIdentifiers)
            {
                _ConnectedIdentifiers.Clear();
                _ConnectedIdentifiers.UnionWith(this._CurrentIdentifier.Identifiers);
            }
        }

        /// <summary>
        /// Called when the selected group context has been changed, to clear fixture discovery.
        /// </summary>
        private void disconnectFixtureManager()
        {
            // The handler is detached before release because the shared updater may keep running
            // for other blocks. Release sets _CurrentIdentifier to null and disposes the updater
            // when its last reference goes.
            if ( this._CurrentIdentifier != null )
            {
                ((INotifyCollectionChanged)this._CurrentIdentifier.Identifiers).CollectionChanged -= this.Identifiers_CollectionChanged;

                this._fixtureMgrManager.Release(ref this._CurrentIdentifier);

                lock (_ConnectedIdentifiers)
                {
                    _ConnectedIdentifiers.Clear();
                }
            }
        }

        /// <summary>
        /// Returns a value indicating whether its parameter is numeric.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool isNumeric( object val )
        {
            // Enums are excluded first because Type.GetTypeCode reports an enum's underlying
            // integer type.
            if ( val.GetType().IsEnum )
                return false;

            // Char, Boolean, String, DateTime and other type codes count as non-numeric.
            switch ( Type.GetTypeCode(val.GetType()) )
            {
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.Byte:
                case TypeCode.SByte:
                    return true;
                default:
                    return false;
            }
        }

        #region Nested Types

        /// <summary>
        /// Describes a value that is waiting to be sent from the block.
        /// </summary>
        private sealed class ValueChangeEvent
        {
            /// <summary>
            /// Captures everything RunInternal needs so the value can be sent later on the block's
            /// own run. Min and Max come from the expand and collapse ports.
            /// </summary>
            public ValueChangeEvent( int index, RdmIdentifier sourceDevice, object value, RdmSensorPrefix valuePrefix = default(RdmSensorPrefix), double? min = null, double? max = null )
            {
                this._index = index;
                this._sourceDevice = sourceDevice;
                this._value = value;
                this._valuePrefix = valuePrefix;
                this._min = min;
                this._max = max;
            }

            public int Index
            {
                get { return _index; }
            }

            public RdmIdentifier SourceDevice
            {
                get { return _sourceDevice; }
            }

            public object Value
            {
                get { return _value; }
            }

            public RdmSensorPrefix ValuePrefix
            {
                get { return _valuePrefix; }
            }

            public double? Min
            {
                get { return _min; }
            }

            public double? Max
            {
                get { return _max; }
            }

            private readonly int _index;
            private readonly RdmIdentifier _sourceDevice;
            private readonly object _value;
            private readonly RdmSensorPrefix _valuePrefix;
            private readonly double? _min;
            private readonly double? _max;
        }

        /// <summary>
        /// Holds the selected layout group.
        /// </summary>
        private sealed class GroupSelection
        {
            public SelectionInputBlockPort<GuidDescriptionPair> Group;

            internal bool Matches( LayoutGroup group )
            {
                // Matches when the selected pair's Id equals the group's ID.
                return Group.Value.Id.Equals(group.ID);
            }
        }

        private enum FixtureChange
        {
            Removed = 0,
            Added = 1,
        }

        #endregion

        #region Private Fields

        private static double s_Precision;

        /// <summary>
        /// Filled from attribute event handlers and drained by RunInternal. The concurrent queue
        /// lets both sides run on different threads.
        /// </summary>
        private readonly ConcurrentQueue<ValueChangeEvent> _valueQueue;
        /// <summary>
        /// Pending Added/Removed changes, taken one per run in RunInternal.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<RdmIdentifier, FixtureChange>> _devices;

        /// <summary>
        /// The same cache instance is passed by the factory to every block it creates, so updaters
        /// are shared per group.
        /// </summary>
        private readonly RdmObserverBasicContentUpdaterCache _fixtureMgrManager;
        private readonly LayoutModel _luout_mdl;

        private readonly SympholightRdmManager _rdmManager;

        /// <summary>
        /// Mirror of the current updater's identifiers, guarded by locking the set itself.
        /// </summary>
        private readonly HashSet<RdmIdentifier> _ConnectedIdentifiers;
        /// <summary>
        /// Identifiers already reported as added, used to suppress duplicate Added changes.
        /// </summary>
        private readonly HashSet<RdmIdentifier> _identifiersInScope;
        /// <summary>
        /// Accumulated data per observer, where list position equals observer index n.
        /// </summary>
        private readonly List<DeviceData> _devicedata;

        private readonly MessageSignal _resetDataPort;
        private readonly MessageSignal _resetFilters;

        /// <summary>
        /// Updater currently taken from the cache, or null when no group is connected.
        /// </summary>
        private RdmObserverBasicContentUpdater _CurrentIdentifier;

        #endregion
    }
}

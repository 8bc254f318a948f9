/*
 * Keeps one value for a value block and publishes it on an output port. The value comes from the
 * block's value property, an input port, the API setters, or a per-block entry in the shared
 * ValueBlockEditableCache keyed by Id. RunInternal is the hub: runs started by the input, by the
 * WME.dy descriptor, or by an output descriptor that matches the output's type copy either the
 * input's value or currentValue to the output through ApplyValue. Four other descriptors store,
 * restore, reset or clear the cached entry. UpdateTriggerState sets triggerControlled from whether
 * a WME.dy port exists, and a WME.dx property change can override it; while it is true, value runs
 * write the output only when WME.dy started them. Port and property callbacks swap the active
 * ports, update currentValue and storeInCache, and schedule a run through Owner.ScheduleBlock when
 * there is no WME.dy port.
 */
using SympholightCore.AppConfiguration;
using SympholightCore.Cache.ValueBlock;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace A
{
    internal sealed class FreeTextValueRuntimeBlock : TLE, Torverex.Contracts.Workflow.IValueRuntimeBlock, Torverex.Contracts.Workflow.IRuntimeBlock
    {
        /// <summary>
        /// The cache handed in by the factory; one instance can serve many blocks, so every read
        /// and write is keyed by this block's Id.
        /// </summary>
        private readonly ValueBlockEditableCache valueCache;

        private RuntimeDataPort inputPort;

        private RuntimeDataPort outputPort;
        /// <summary>
        /// The last accepted value. Runs that do not read the input reapply it, and so does
        /// PushCurrentValue; removing the value property clears it.
        /// </summary>
        private object currentValue;
        /// <summary>
        /// When true, value runs also write the applied value to the cache; it is set from the
        /// UNE.adx property.
        /// </summary>
        private bool storeInCache;
        /// <summary>
        /// The blocks reported by the last input read; while this is non-null, ApplyValue does
        /// nothing.
        /// </summary>
        private List<RuntimeBlock> waitingBlocks;
        private bool triggerControlled;
        /// <summary>
        /// Becomes true after the first value run that applies currentValue, or after an input read
        /// in a run started by WME.dy; until then the input's value is ignored.
        /// </summary>
        private bool initialValueApplied;
        /// <summary>
        /// Set when a run comes from the input port or from WME.dy, and cleared only when
        /// ApplyValue writes the output, so a pending input read outlasts runs that could not
        /// write.
        /// </summary>
        private bool inputPending;

        public FreeTextValueRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object toolboxItem, WorkflowScheduleModes scheduleMode, Guid parentId, ValueBlockEditableCache cache)
            : base(model, initializer, UNE.adk, id, toolboxItem, scheduleMode, parentId)
        {
            valueCache = cache;
            // Starts with the double-typed descriptors; OnPortCreated replaces both ports once the
            // typed ports exist.
            outputPort = this.GetPort<double, double>((DataPortDescriptor<double, double>)UNE.adr);
            inputPort = this.GetPort<double, double>((DataPortDescriptor<double, double>)UNE.adm);
        }

        /// <summary>
        /// The Name of the output's runtime type, for example "Double" for a double output.
        /// </summary>
        public string ValueType => outputPort.DataType.RuntimeValueType.Name;

        public Type GetValueType()
        {
            return outputPort.DataType.RuntimeValueType;
        }


        /// <summary>
        /// Every setter goes through ApplyApiValue, so the value lands on the input port and in
        /// currentValue; the output changes only on a later run.
        /// </summary>
        public void SetValueAsObject(object value)
        {
            ApplyApiValue(value);
        }

        public void SetValueAsString(string value)
        {
            ApplyApiValue(value);
        }

        public void SetValueAsBool(bool value)
        {
            ApplyApiValue(value);
        }

        public void SetValueAsLong(long value)
        {
            ApplyApiValue(value);
        }

        public void SetValueAsDouble(double value)
        {
            ApplyApiValue(value);
        }

        public void SetValueAsDateTime(DateTime value)
        {
            ApplyApiValue(value);
        }

        /// <summary>
        /// Reads the output port, not currentValue, so a value set through the API shows up here
        /// only after a run has published it.
        /// </summary>
        public object GetValueAsObject()
        {
            return outputPort.GetCurrentValue();
        }

        public string GetValueAsString()
        {
            return outputPort.GetTextValue();
        }

        public bool GetValueAsBool()
        {
            // Convert rules apply: null gives false, a nonzero number gives true, and only "True"
            // or "False" text parses.
            return Convert.ToBoolean(outputPort.GetCurrentValue());
        }

        public long GetValueAsLong()
        {
            // Convert.ToInt64 rounds a double to the nearest integer, with ties going to the even
            // one: 2.5 gives 2 and 3.5 gives 4. Null gives 0.
            return Convert.ToInt64(outputPort.GetCurrentValue());
        }

        public double GetValueAsDouble()
        {
            return Convert.ToDouble(outputPort.GetCurrentValue());
        }

        public DateTime GetValueAsDateTime()
        {
            // Null gives DateTime.MinValue, and a string is parsed with the current culture.
            return Convert.ToDateTime(outputPort.GetCurrentValue());
        }

        /// <summary>
        /// Always returns true; waitingForBlocks stays null unless the input read reported blocks
        /// to wait for.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // flag marks a run started by the WME.dy descriptor.
            bool flag = initiatorDescriptor == WME.dy;
            if (inputPort == initiator || flag)
            {
                inputPending = true;
            }

            // Value work happens only when all of these hold: the initiator is none of the four
            // cache-command descriptors, an output port exists, and either an input read is
            // pending or the initiator is the output descriptor matching the output's type.
            // Example: with a long output, UNE.ads qualifies and UNE.adr does not. The UNE.adv
            // case tests whether the current value is a DateTime instead of comparing types.
            if (initiatorDescriptor != UNE.ady && initiatorDescriptor != UNE.adz && initiatorDescriptor != UNE.aea && initiatorDescriptor != UNE.aeb && outputPort != null && (inputPending || (initiatorDescriptor == UNE.adt && outputPort.DataType.RuntimeValueType == typeof(bool)) || (initiatorDescriptor == UNE.ads && outputPort.DataType.RuntimeValueType == typeof(long)) || (initiatorDescriptor == UNE.adr && outputPort.DataType.RuntimeValueType == typeof(double)) || (initiatorDescriptor == UNE.adu && outputPort.DataType.RuntimeValueType == typeof(string)) || (initiatorDescriptor == UNE.adv && outputPort.CurrentValue is DateTime)))
            {
                var objectValue = currentValue;
                if (inputPending)
                {
                    // The read may fill waitingBlocks instead of giving a usable value; that field
                    // then blocks ApplyValue until a later read resets it.
                    inputPort.GetValue(inputPort, out objectValue, out waitingBlocks);
                    // A read started by the trigger counts as the initial value, so the input's
                    // value is used at once.
                    if (flag && !initialValueApplied)
                    {
                        initialValueApplied = true;
                    }
                }

                if (waitingBlocks == null)
                {
                    // The output is written unless the block is trigger-controlled and this run
                    // did not come from the trigger.
                    bool flag2 = !triggerControlled || flag;
                    // The input wins only when it is connected, gave a value, and the initial
                    // value was already applied. Example: the first run from a connected input
                    // without a trigger still publishes currentValue and sets initialValueApplied;
                    // the next run publishes the input.
                    if (inputPort.Connections.Count > 0 && objectValue != null && initialValueApplied)
                    {
                        ApplyValue(objectValue, storeInCache, flag2);
                    }
                    else
                    {
                        ApplyValue(currentValue, storeInCache, flag2);
                        initialValueApplied = true;
                    }
                }
                else if (waitingBlocks?.Count > 0)
                {
                    // Copies the blocks into a new list for the caller. An empty list that is not
                    // null leaves waitingForBlocks null and applies nothing.
                    waitingForBlocks = new List<RuntimeBlock>();
                    waitingForBlocks.AddRange(waitingBlocks);
                }
            }

            // Cache commands, one descriptor each: store the output, restore from the cache or the
            // property, restore the property's value, or remove the entry.
            if (initiatorDescriptor == UNE.ady)
            {
                Execute(StoreCurrentValue);
            }
            else
            {
                if (initiatorDescriptor == UNE.adz)
                {
                    Execute(RestoreValue);
                }
                else
                {
                    if (initiatorDescriptor == UNE.aea)
                    {
                        Execute(RestoreDefaultValue);
                    }
                    else
                    {
                        if (initiatorDescriptor == UNE.aeb)
                        {
                            Execute(ClearCachedValue);
                        }
                    }
                }
            }

            return true;
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            // Handles only the value property, keyed by EHC.H(84459).
            if (property.Descriptor.Identifier == EHC.H(84459))
            {
                object obj = null;
                // The UNE.adw property must exist as a BooleanBlockProperty here; when its value
                // is true, a cached value is preferred over the property's value.
                if (((SympholightCore.Workflow.Engine.BooleanBlockProperty)(object)GetProperty(UNE.adw.Identifier)).Value)
                {
                    obj = ReadCachedValue() ?? property.Value;
                }

                // Also covers the case where UNE.adw is false and no cache read took place.
                if (obj == null)
                {
                    obj = property.Value;
                }

                // Without a WME.dy port, the value is stored type-checked but not written, and the
                // scheduled run publishes it. With such a port, currentValue is set without a
                // check and waits for a trigger.
                if (GetPort(WME.dy) == null)
                {
                    triggerControlled = false;
                    ApplyValue(obj, storeValue: false, setOutput: false);
                    Owner.ScheduleBlock(this);
                }
                else
                {
                    currentValue = obj;
                }
            }
        }

        protected override void OnModelUpdateEnded()
        {
            base.OnModelUpdateEnded();
            // Recomputes triggerControlled once a batch of model edits ends, since ports may have
            // been added or removed during it.
            UpdateTriggerState();
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // A WME.dx change sets triggerControlled directly. Turning it off schedules a run,
            // which can publish held values; a non-bool value clears it without scheduling.
            if (property.Descriptor == WME.dx)
            {
                if (property.Value is bool value)
                {
                    triggerControlled = value;
                    if (!triggerControlled)
                    {
                        Owner.ScheduleBlock(this);
                    }
                }
                else
                {
                    triggerControlled = false;
                }

                return;
            }

            if (property.Descriptor.Identifier == EHC.H(84459))
            {
                // A new value for the value property goes through ApplyValueProperty, which treats
                // initialized and uninitialized blocks differently.
                Execute(delegate
                {
                    ApplyValueProperty(property);
                });
                return;
            }

            if (property.Descriptor.Identifier == UNE.adx.Identifier)
            {
                // A non-bool value turns caching off.
                if (property.Value is bool flag)
                {
                    Execute(delegate
                    {
                        storeInCache = flag;
                    });
                }
                else
                {
                    Execute(delegate
                    {
                        storeInCache = false;
                    });
                }
            }
        }

        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);
            // Removing the value property drops currentValue, and removing UNE.adx turns caching
            // off; the cache entry itself stays.
            if (property.Descriptor.Identifier == EHC.H(84459))
            {
                Execute(ClearValue);
            }
            else
            {
                if (property.Descriptor.Identifier == UNE.adx.Identifier)
                {
                    Execute(ResetStoreInCache);
                }
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            // Any of the five output descriptors becomes the active output, and any of the five
            // input descriptors becomes the active input; the port created last of each kind wins.
            // Without a WME.dy port, a run is scheduled so the new port gets a value.
            if (port.PortDescriptor == UNE.adu || port.PortDescriptor == UNE.adt || port.PortDescriptor == UNE.adr || port.PortDescriptor == UNE.ads || port.PortDescriptor == UNE.adv)
            {
                Execute(delegate
                {
                    outputPort = (RuntimeDataPort)port;
                });
                if (GetPort(WME.dy) == null)
                {
                    Owner.ScheduleBlock(this);
                }

                return;
            }

            if (port.PortDescriptor == UNE.adp || port.PortDescriptor == UNE.ado || port.PortDescriptor == UNE.adm || port.PortDescriptor == UNE.adn || port.PortDescriptor == UNE.adq)
            {
                Execute(delegate
                {
                    inputPort = (RuntimeDataPort)port;
                });
                if (GetPort(WME.dy) == null)
                {
                    Owner.ScheduleBlock(this);
                }
            }
        }

        protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
        {
            base.OnPortDisconnected(ownPort, targetPort);
            UpdateTriggerState();
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);
            UpdateTriggerState();
            // A new connection from one of the five output descriptors receives currentValue at
            // once, unless the block is trigger-controlled.
            if (connection.OutPort?.PortDescriptor == UNE.adr || connection.OutPort?.PortDescriptor == UNE.ads || connection.OutPort?.PortDescriptor == UNE.adt || connection.OutPort?.PortDescriptor == UNE.adu || connection.OutPort?.PortDescriptor == UNE.adv)
            {
                if (!triggerControlled)
                {
                    Execute(PushCurrentValue);
                }
            }
        }

        protected override void OnPortRemoved(RuntimePort port)
        {
            // Only the output reference is cleared; a removed input port stays referenced.
            Execute(delegate
            {
                if (outputPort == port)
                {
                    outputPort = null;
                }
            });
        }

        /// <summary>
        /// Trigger control follows whether a WME.dy port exists, which replaces any earlier WME.dx
        /// setting.
        /// </summary>
        private void UpdateTriggerState()
        {
            if (GetPort(WME.dy) != null)
            {
                triggerControlled = true;
                return;
            }

            triggerControlled = false;
        }

        private void ApplyValue(object value, bool storeValue, bool setOutput)
        {
            // A null value, or any pending wait on blocks, makes the call do nothing.
            if (value == null || waitingBlocks != null)
            {
                return;
            }

            // The value's runtime type must equal the output's type exactly unless the output
            // takes object. A boxed int 5 is dropped for a long output, while 5L is accepted.
            if (outputPort != null && (outputPort.DataType.RuntimeValueType == value.GetType() || outputPort.DataType.RuntimeValueType == typeof(object)))
            {
                Execute(delegate
                {
                    currentValue = value;
                });
                // Writing the output settles any pending input read.
                if (setOutput)
                {
                    outputPort.SetValueFromOwner(this, value);
                    inputPending = false;
                }

                if (storeValue)
                {
                    // The cache keeps the value as a string, together with a type name that the
                    // ReadCached readers later match on.
                    valueCache.AddDataCacheElement(Id, Convert.ToString(value), GetCacheTypeName(value, outputPort.DataType.Name));
                }
            }
        }

        /// <summary>
        /// Returns typeName unchanged, except that the name EHC.H(13079) becomes EHC.H(13422) when
        /// the value is a DateTime.
        /// </summary>
        private string GetCacheTypeName(object value, string typeName)
        {
            if (typeName == EHC.H(13079) && value is DateTime)
            {
                return EHC.H(13422);
            }

            return typeName;
        }

        /// <summary>
        /// Picks a reader by the output's data type and boxes its nullable result, so a missing or
        /// unreadable entry becomes null and the callers' ?? fallbacks apply. The CZE.lk case also
        /// requires the value property's descriptor type to be ZZE.lu; any other data type returns
        /// null.
        /// </summary>
        private object ReadCachedValue()
        {
            object value = null;
            Execute(delegate
            {
                if (outputPort != null)
                {
                    if (outputPort.DataType == LZE.lv)
                    {
                        value = ReadCachedLong();
                    }
                    else
                    {
                        if (outputPort.DataType == RZE.lw)
                        {
                            value = ReadCachedDouble();
                        }
                        else
                        {
                            if (outputPort.DataType == WZE.lt)
                            {
                                value = ReadCachedBool();
                            }
                            else
                            {
                                if (outputPort.DataType == PZE.lx)
                                {
                                    value = ReadCachedString();
                                }
                                else
                                {
                                    if (outputPort.DataType == CZE.lk && ebs(EHC.H(84459)).Descriptor.Type == ZZE.lu)
                                    {
                                        value = ReadCachedDateTime();
                                    }
                                }
                            }
                        }
                    }
                }
            });
            return value;
        }

        private object GetCachedValue(out string type)
        {
            type = string.Empty;
            // The cache supplies both the stored object and the type name it was saved with.
            return valueCache.GetDataCacheValue(Id, out type);
        }

        /// <summary>
        /// Each reader reads the object by its saved type name and converts it to its own type. An
        /// unmatched name gives null, and any exception from a cast or a parse is swallowed, which
        /// also gives null.
        /// </summary>
        private DateTime? ReadCachedDateTime()
        {
            DateTime? result = null;
            try
            {
                string type;
                object obj = GetCachedValue(out type);
                if (obj != null)
                {
                    if (type == DWE.H.Name)
                    {
                        result = (DateTime)obj;
                    }
                    else
                    {
                        if (type == ZWE.H.Name)
                        {
                            result = Convert.ToDateTime((string)obj);
                        }
                        else
                        {
                            if (type == WWE.H.Name)
                            {
                                result = Convert.ToDateTime((long)obj);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Convert.ToBoolean treats a nonzero number as true and accepts only "True" or "False" as
        /// text.
        /// </summary>
        private bool? ReadCachedBool()
        {
            bool? result = null;
            try
            {
                string type;
                object obj = GetCachedValue(out type);
                if (obj != null)
                {
                    if (type == MWE.H.Name)
                    {
                        result = (bool)obj;
                    }
                    else
                    {
                        if (type == DoubleBlockProperty.Type.Name)
                        {
                            result = Convert.ToBoolean(obj);
                        }
                        else
                        {
                            if (type == WWE.H.Name)
                            {
                                result = Convert.ToBoolean(obj);
                            }
                            else
                            {
                                if (type == ZWE.H.Name)
                                {
                                    result = Convert.ToBoolean(obj);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        private double? ReadCachedDouble()
        {
            double? result = null;
            try
            {
                string type;
                object obj = GetCachedValue(out type);
                if (obj != null)
                {
                    if (type == MWE.H.Name)
                    {
                        result = Convert.ToDouble((bool)obj);
                    }
                    else
                    {
                        if (type == DoubleBlockProperty.Type.Name)
                        {
                            result = (double)obj;
                        }
                        else
                        {
                            if (type == WWE.H.Name)
                            {
                                result = Convert.ToDouble((long)obj);
                            }
                            else
                            {
                                if (type == ZWE.H.Name)
                                {
                                    // The string is parsed with the current culture's number
                                    // format.
                                    result = Convert.ToDouble((string)obj);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        private string ReadCachedString()
        {
            string result = null;
            try
            {
                string type;
                object obj = GetCachedValue(out type);
                if (obj != null)
                {
                    if (type == ZWE.H.Name)
                    {
                        result = (string)obj;
                    }
                    else
                    {
                        if (type == MWE.H.Name)
                        {
                            result = Convert.ToString(obj);
                        }
                        else
                        {
                            if (type == DWE.H.Name)
                            {
                                result = Convert.ToString((DateTime)obj, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                if (type == DoubleBlockProperty.Type.Name)
                                {
                                    // The invariant culture keeps the dot as separator: 1.5
                                    // becomes "1.5".
                                    result = Convert.ToString((double)obj, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    if (type == WWE.H.Name)
                                    {
                                        result = Convert.ToString((long)obj);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        private long? ReadCachedLong()
        {
            long? result = null;
            try
            {
                string type;
                object obj = GetCachedValue(out type);
                if (obj != null)
                {
                    if (type == WWE.H.Name)
                    {
                        result = (long)obj;
                    }
                    else
                    {
                        if (type == MWE.H.Name)
                        {
                            result = Convert.ToInt64((bool)obj);
                        }
                        else
                        {
                            if (type == DWE.H.Name)
                            {
                                result = Convert.ToInt64((DateTime)obj);
                            }
                            else
                            {
                                if (type == DoubleBlockProperty.Type.Name)
                                {
                                    // Rounds to the nearest integer with ties going to even: 7.5
                                    // gives 8 and 6.5 gives 6.
                                    result = Convert.ToInt64((double)obj);
                                }
                                else
                                {
                                    if (type == ZWE.H.Name)
                                    {
                                        result = Convert.ToInt64((string)obj);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        private void ApplyApiValue(object value)
        {
            // The input port gets the value with the high-resolution counter's microsecond reading
            // as its time stamp.
            inputPort.SetValueFromApi(value, Torverex.Base.Utils.HighResolutionCounter.MicrosValue);
            Execute(delegate
            {
                if (value != null)
                {
                    // currentValue takes the port's stored value rather than the argument; a null
                    // argument leaves it unchanged.
                    currentValue = inputPort.CurrentValue;
                }
            });
        }

        /// <summary>
        /// Runs the action at once, on the calling thread.
        /// </summary>
        private void Execute(Action action)
        {
            action();
        }

        private void StoreCurrentValue()
        {
            // Writes to the cache regardless of storeInCache.
            if (outputPort != null)
            {
                string value = Convert.ToString(outputPort.CurrentValue);
                valueCache.AddDataCacheElement(Id, value, GetCacheTypeName(outputPort.CurrentValue, outputPort.DataType.Name));
            }
        }

        /// <summary>
        /// Looks in the cache first, then at the value property; the result is published but not
        /// stored again.
        /// </summary>
        private void RestoreValue()
        {
            object obj = ReadCachedValue();
            if (obj == null)
            {
                obj = GetProperty(EHC.H(84459))?.Value;
            }

            if (obj != null)
            {
                ApplyValue(obj, storeValue: false, setOutput: true);
            }
        }

        /// <summary>
        /// Uses only the property's value and leaves the cache entry in place.
        /// </summary>
        private void RestoreDefaultValue()
        {
            object obj = GetProperty(EHC.H(84459))?.Value;
            if (obj != null)
            {
                ApplyValue(obj, storeValue: false, setOutput: true);
            }
        }

        private void ClearCachedValue()
        {
            // Only the cache entry is removed; the output keeps its value.
            valueCache.RemoveDataCacheElement(Id);
        }

        private void ClearValue()
        {
            currentValue = null;
        }

        private void ResetStoreInCache()
        {
            storeInCache = false;
        }

        private void PushCurrentValue()
        {
            // Publishes currentValue again, subject to ApplyValue's type check.
            ApplyValue(currentValue, storeValue: false, setOutput: true);
        }

        private void ApplyValueProperty(RuntimeBlockProperty property)
        {
            // Once the block is initialized, a new property value is published unless the block is
            // trigger-controlled.
            if (Initialized)
            {
                ApplyValue(property.Value, storeValue: false, !triggerControlled);
                return;
            }

            // Before initialization, the cached value is preferred when UNE.adw is true. The
            // output flag is then always false because Initialized is false here, so only
            // currentValue changes.
            object value = ((SympholightCore.Workflow.Engine.BooleanBlockProperty)(object)GetProperty(UNE.adw.Identifier)).Value ? (ReadCachedValue() ?? property.Value) : property.Value;
            ApplyValue(value, storeValue: false, !triggerControlled && Initialized);
        }
    }
}

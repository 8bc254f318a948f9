/*
 * Mirrors a live device's configuration properties onto this block's output data ports, and keeps
 * a per-block copy of those values in a DeviceAccessBlockEditableCache so they can be put back on
 * the ports before the device reports. The constructor and every live-device change subscribe to
 * the device configuration's Changed event and push all properties; each later change pushes one
 * property. On initialization the cached strings are restored first and then overwritten by the
 * live configuration when one is attached. Property-to-port naming and invariant-culture
 * formatting are the same in both directions, so cached values round-trip.
 */
namespace A
{
    using System;
    using System.Collections.Generic;

    using Autofac;

    using Torverex.Base.Autofac;
    using Torverex.Base.Data;
    using Torverex.Base.FuncExtensions;
    using Torverex.Base.TinyThreadPool;
    using Torverex.Base.Utils;
    using Torverex.Contracts;
    using Torverex.Contracts.ENet;
    using Torverex.Contracts.Internal.ENet;
    using Torverex.Devices.DeviceManagement;

    using SympholightCore.Cache.DeviceAccessBlock;
    using SympholightCore.Utilities;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.EventBroker;
    using SympholightCore.Workflow.Model;
using Torverex.Devices.ENet.Protocol;
using Torverex.Contracts.Internal.Devices;
using System.Globalization;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;

    internal sealed class TKB : FFB
    {
        /// <summary>
        /// Store keyed by this block's Id and the unmodified device property identifier; every
        /// value in it is an invariant-culture string.
        /// </summary>
        private readonly DeviceAccessBlockEditableCache cache;

        /// <summary>
        /// Configuration of the current live device, or null when there is no interface or live
        /// device; while it is non-null the block is subscribed to its Changed event.
        /// </summary>
        private IDeviceConfiguration deviceConfiguration;

        public TKB(RuntimeWorkflowModel referencedModel, INotifyInitialized initializer, DevicesManager devicesManager, Guid correspondingBlockId, object id, WorkflowScheduleModes scheduleMode, Guid testBlockIdGuid, Guid deviceTypeId, DeviceAccessBlockEditableCache dataCache) : base(referencedModel, initializer, GXB.H, devicesManager, correspondingBlockId, id, scheduleMode, testBlockIdGuid, deviceTypeId)
        {
            // The cache must be assigned before AttachDeviceConfiguration runs, because that call
            // pushes every property and writes each one into the cache.
            this.cache = dataCache;
            this.AttachDeviceConfiguration();
        }

        /// <summary>
        /// Returns true for any initiator of type WLE, resetting the device first when that
        /// initiator's port descriptor is GXB.aty. It also returns true for the JNE.aev or JNE.aew
        /// descriptors, and false for any other trigger.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            bool flag = false;
            waitingForBlocks = null;
            WLE d = initiator as WLE;
            if (d != null)
            {
                // The reset happens only when the live device implements IManagedENetInterface;
                // otherwise the null-conditional skips it, but the run still counts as successful.
                if ((object)d.PortDescriptor == (object)GXB.aty)
                {
                    (this.GetInterface()?.LiveDevice as IManagedENetInterface)?.ResetDevice();
                }
                flag = true;
            }
            else if (initiatorDescriptor == (object)JNE.aev || initiatorDescriptor == (object)JNE.aew)
            {
                flag = true;
            }
            return flag;
        }

        protected override void HandleLiveDeviceChanged(ILiveDevice newLiveDevice, ILiveDevice oldLiveDevice)
        {
            base.HandleLiveDeviceChanged(newLiveDevice, oldLiveDevice);
            // Cached values are dropped only when one device is swapped for a different one; going
            // to or from no device keeps them so they can still be restored.
            if (newLiveDevice != null && oldLiveDevice != null && newLiveDevice != oldLiveDevice)
            {
                this.cache.RemoveDataCacheElement(this.Id);
            }
            this.AttachDeviceConfiguration();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Restoring first and pushing the live configuration afterwards means live values win
            // over cached ones whenever a device is attached.
            this.RestoreFromCache();
            if (this.deviceConfiguration != null)
            {
                UpdateAllProperties(this.deviceConfiguration);
            }
        }

        protected override void OnEnabledChanged(bool newEnabledState)
        {
            base.OnEnabledChanged(newEnabledState);
            // UpdateProperty ignores changes while disabled, so re-enabling pushes the full
            // configuration to catch up on anything missed.
            if (newEnabledState)
            {
                IDeviceConfiguration i = this.deviceConfiguration;
                if (i != null)
                {
                    UpdateAllProperties(i);
                }
            }
        }

        private void AttachDeviceConfiguration()
        {
            if (this.deviceConfiguration != null)
            {
                // The handler is removed from the old configuration before the field is replaced,
                // so the previous device's changes no longer reach this block.
                this.deviceConfiguration.Changed -= new System.EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<PropertyDescriptorBase>>(this.OnDeviceConfigurationChanged);
            }
            this.deviceConfiguration = this.GetInterface()?.LiveDevice?.DeviceConfiguration;
            if (this.deviceConfiguration != null)
            {
                // All current values are pushed before subscribing, so the ports hold the full
                // state before single-property changes arrive.
                UpdateAllProperties(this.deviceConfiguration);
                this.deviceConfiguration.Changed += new System.EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<PropertyDescriptorBase>>(this.OnDeviceConfigurationChanged);
            }
        }

        private void UpdateAllProperties(IDeviceConfiguration configuration)
        {
            foreach (PropertyDescriptorBase descriptor in configuration.GetProperties())
            {
                UpdateProperty(configuration, descriptor);
            }
            // The cache is written to disk once, after the whole pass; the Changed event path
            // updates cache elements without calling WriteToDisk.
            this.cache.WriteToDisk();
        }

        private void OnDeviceConfigurationChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<PropertyDescriptorBase> args)
        {
            UpdateProperty((IDeviceConfiguration)sender, args.Value);
        }

        private void UpdateProperty(IDeviceConfiguration configuration, PropertyDescriptorBase descriptor)
        {
            if (!base.Enabled)
            {
                return;
            }
            // The port name is "eN_" plus the identifier with every "Affliciton" removed, e.g.
            // "LevelAffliciton" becomes "eN_Level", while the cache key keeps the original
            // identifier. When no port matches, none of the type checks below pass and nothing is
            // set or cached.
            RuntimePort port = (RuntimePort)base.GetPort("eN_" + descriptor.Identifier.Replace("Affliciton", string.Empty));
            PropertyAccessorBase me = configuration.GetProperty(descriptor);
            RuntimeDataPort<long> y = port as RuntimeDataPort<long>;
            if (y != null)
            {
                y.SetValueFromOwner((RuntimeBlock)this, me.ToInt64());
                DeviceAccessBlockEditableCache dataCache = this.cache;
                Guid blockId = this.Id;
                string identifier = descriptor.Identifier;
                long longValue = me.ToInt64();
                // Storing invariant-culture text lets RestoreFromCache parse the value back
                // regardless of the system culture.
                dataCache.UpdateDataCacheElement(blockId, identifier, longValue.ToString(CultureInfo.InvariantCulture));
                return;
            }
            RuntimeDataPort<double> i = port as RuntimeDataPort<double>;
            if (i != null)
            {
                object obj = me.GetValue();
                double result;
                ENetTemperature temperature = obj as ENetTemperature;
                if (temperature != null)
                    result = temperature.ToDouble();
                else
                {
                    ENetECubeSensorValue sensorValue = obj as ENetECubeSensorValue;
                    if (sensorValue != null)
                        result = sensorValue.ToDouble();
                    else
                        result = me.ToDouble();
                }
                i.SetValueFromOwner((RuntimeBlock)this, result);
                this.cache.UpdateDataCacheElement(this.Id, descriptor.Identifier, result.ToString(CultureInfo.InvariantCulture));
                return;
            }
            RuntimeDataPort<bool> i2 = port as RuntimeDataPort<bool>;
            if (i2 != null)
            {
                i2.SetValueFromOwner((RuntimeBlock)this, me.ToBool());
                this.cache.UpdateDataCacheElement(this.Id, descriptor.Identifier, me.ToBool().ToString(CultureInfo.InvariantCulture));
                return;
            }
            RuntimeDataPort<string> i3 = port as RuntimeDataPort<string>;
            if (i3 != null)
            {
                i3.SetValueFromOwner((RuntimeBlock)this, me.ToString());
                this.cache.UpdateDataCacheElement(this.Id, descriptor.Identifier, me.ToString());
            }
        }

        /// <summary>
        /// Does nothing while disabled or when the cache holds no entry for this block.
        /// </summary>
        private void RestoreFromCache()
        {
            if (!base.Enabled)
            {
                return;
            }
            if (this.cache.GetDataCacheContent(this.Id) == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> keyValuePair in this.cache.GetDataCacheContent(this.Id))
            {
                // Uses the same name mapping as UpdateProperty, so each cache key reaches the port
                // it was written from.
                RuntimePort port = (RuntimePort)base.GetPort("eN_" + keyValuePair.Key.Replace("Affliciton", string.Empty));
                long value;
                RuntimeDataPort<long> i = port as RuntimeDataPort<long>;
                if (i != null)
                {
                    // A value that fails to parse for the port's type is skipped and the port
                    // keeps its current value; the double and bool branches behave the same way.
                    if (long.TryParse(keyValuePair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        i.SetValueFromOwner((RuntimeBlock)this, value);
                    }
                }
                else
                {
                    double value2;
                    RuntimeDataPort<double> i2 = port as RuntimeDataPort<double>;
                    if (i2 != null)
                    {
                        // AllowThousands is accepted on top of the Float style, although values
                        // written by UpdateProperty carry no group separators.
                        if (double.TryParse(keyValuePair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value2))
                        {
                            i2.SetValueFromOwner((RuntimeBlock)this, value2);
                        }
                    }
                    else
                    {
                        bool value3;
                        RuntimeDataPort<bool> i3 = port as RuntimeDataPort<bool>;
                        if (i3 != null)
                        {
                            // bool.TryParse accepts the "True"/"False" text written by
                            // bool.ToString, ignoring case.
                            if (bool.TryParse(keyValuePair.Value, out value3))
                            {
                                i3.SetValueFromOwner((RuntimeBlock)this, value3);
                            }
                        }
                        else
                        {
                            RuntimeDataPort<string> i4 = port as RuntimeDataPort<string>;
                            if (i4 != null)
                            {
                                i4.SetValueFromOwner((RuntimeBlock)this, keyValuePair.Value);
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Maps a bus interface's descriptor type to the matching role on a given bus, covering DMX, DALI
 * line, EBus, serial RS-485 and SymplTrace sensor interfaces. Both overloads return null when the
 * bus is null or when the type matches none of the listed kinds. The second overload also reports
 * through ref flags whether DMX channels should be auto-configured. It also reports whether a DMX
 * slave's footprint runs past the bus channel count, and gives a replacement channel value in that
 * case.
 */
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;

namespace Sympholight.Common.Utils
{
    internal static class EBusSettingsExtensions
    {
        /// <summary>
        /// Runs every type check in turn rather than stopping at the first match, so if more than
        /// one matched, the last would win; beyond GetRole it has no side effects.
        /// </summary>
        public static IBusRole GetEBusRoleOnInterface(this IBusInterface busInterface, IBus defaultBus)
        {
            IBusRole defaultRole = null;
            if (defaultBus != null)
            {
                if (busInterface.Descriptor.Type == DmxMasterBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(DmxBus.MasterRole);
                }
                if (busInterface.Descriptor.Type == DmxSlaveBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(DmxBus.SlaveRole);
                }
                if (busInterface.Descriptor.Type == DaliLineOutputBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(DaliLineBus.MasterRole);
                }
                if (busInterface.Descriptor.Type == DaliLineInputBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(DaliLineBus.SlaveRole);
                }
                if (busInterface.Descriptor.Type == EBusEndpointBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(EBusBus.EndpointRole);
                }
                if (busInterface.Descriptor.Type == EBusMasterBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(EBusBus.MasterRole);
                }
                if (busInterface.Descriptor.Type == SymplTraceSensorBus.MasterBusInterfaceType)
                {
                    defaultRole = defaultBus.GetRole(SymplTraceSensorBus.MasterRole);
                }
                if (busInterface.Descriptor.Type == SymplTraceSensorBus.SlaveBusInterfaceType)
                {
                    defaultRole = defaultBus.GetRole(SymplTraceSensorBus.SlaveRole);
                }
                if (busInterface.Descriptor.Type == SerialRs485EndpointBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(SerialRs485Bus.EndpointRole);
                }
                if (busInterface.Descriptor.Type == SerialRs485MasterBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(SerialRs485Bus.MasterRole);
                }
            }

            return defaultRole;
        }

        /// <summary>
        /// The ref parameters are only ever set, never cleared: each keeps the caller's value
        /// unless a DMX branch assigns it, so callers should initialise them first, for example to
        /// false, 0 and false.
        /// </summary>
        public static IBusRole GetEBusRoleOnInterface(this IBusInterface busInterface, IBus defaultBus, ref bool shouldAutoConfigureChannels,
                                                      ref int overriddenChannels, ref bool shouldUpdateBusChannels)
        {
            IBusRole defaultRole = null;
            if (defaultBus != null)
            {
                // The chain stops at the first match, and only the two DMX branches touch the ref
                // flags.
                if (busInterface.Descriptor.Type == DmxSlaveBusInterface.Type)
                {
                    shouldAutoConfigureChannels = true;
                    defaultRole = defaultBus.GetRole(DmxBus.SlaveRole);

                    // Footprint minus one is the offset of the slave's last channel from its start
                    // address, so start plus this value is the last channel it occupies.
                    int busFootPrint = ((IAttributeAccessor<int>)((IAttributedElement)busInterface).FindAttribute(DmxSlaveBusInterface.Footprint)).Value - 1;
                    int busChannelCount = ((IAttributeAccessor<int>)((IAttributedElement)defaultBus).FindAttribute(DmxBus.AttributeChannels.Identifier)).Value;

                    // Example: a footprint of 4 gives 3; with start address 510 on a 512-channel
                    // bus, 510 + 3 = 513 exceeds 512, so overriddenChannels becomes 512 - 3 = 509
                    // and shouldUpdateBusChannels is set. A start of 509 gives 512, which fits,
                    // and nothing changes.
                    if (((IAttributeAccessor<int>)((IAttributedElement)busInterface).FindAttribute(DmxSlaveBusInterface.AttributeStartAddress.Identifier)).Value + busFootPrint > busChannelCount)
                    {
                        overriddenChannels = busChannelCount - busFootPrint;
                        shouldUpdateBusChannels = true;
                    }
                }
                else if (busInterface.Descriptor.Type == DmxMasterBusInterface.Type)
                {
                    // A DMX master also asks for channel auto-configuration but skips the
                    // footprint check, which applies only to slaves.
                    shouldAutoConfigureChannels = true;
                    defaultRole = defaultBus.GetRole(DmxBus.MasterRole);
                }
                else if (busInterface.Descriptor.Type == DaliLineOutputBusInterface.Type)
                {
                    // The remaining branches only pick the role, using the same type-to-role
                    // pairing as the first overload.
                    defaultRole = defaultBus.GetRole(DaliLineBus.MasterRole);
                }
                else if (busInterface.Descriptor.Type == DaliLineInputBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(DaliLineBus.SlaveRole);
                }
                else if (busInterface.Descriptor.Type == EBusEndpointBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(EBusBus.EndpointRole);
                }
                else if (busInterface.Descriptor.Type == EBusMasterBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(EBusBus.MasterRole);
                }
                else if (busInterface.Descriptor.Type == SerialRs485EndpointBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(SerialRs485Bus.EndpointRole);
                }
                else if (busInterface.Descriptor.Type == SerialRs485MasterBusInterface.Type)
                {
                    defaultRole = defaultBus.GetRole(SerialRs485Bus.MasterRole);
                }
                else if (busInterface.Descriptor.Type == SymplTraceSensorBus.MasterBusInterfaceType)
                {
                    defaultRole = defaultBus.GetRole(SymplTraceSensorBus.MasterRole);
                }
                else if (busInterface.Descriptor.Type == SymplTraceSensorBus.SlaveBusInterfaceType)
                {
                    defaultRole = defaultBus.GetRole(SymplTraceSensorBus.SlaveRole);
                }
            }

            return defaultRole;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// Address access of a device through its DMX input: the universe it is connected to and its
    /// start address there. Auto addressing puts a device right after the one before it, and in the
    /// next of the chosen universes when it does not fit any more.
    /// </summary>
    public sealed class DmxSlaveDeviceAccessor : SystemDeviceAccessor
    {
        private readonly IBusInterface busInterface;
        private List<Guid> desiredBusIds;
        private int? desiredStartAddress;
        private Guid? desiredStartBusId;

        public DmxSlaveDeviceAccessor(ISystemDevice device, IBusInterface busInterface)
            : base(device)
        {
            this.busInterface = busInterface ?? throw new ArgumentNullException(nameof(busInterface));
            InterfaceType = DmxSlaveBusInterface.Type;
        }

        public int Footprint => Math.Max(1, busInterface.GetAttributeValue(DmxSlaveBusInterface.Footprint));

        /// <summary>
        /// Where the device starts in its universe, from 0 (first channel) to 1 (past the last).
        /// </summary>
        public override float PositionOnBus
        {
            get
            {
                var bus = Bus;
                if (bus == null)
                {
                    return 0f;
                }

                return (StartAddress - 1) / (float)Math.Max(1, bus.GetAttributeValue(DmxBus.AttributeChannels));
            }
        }

        public override IBus Bus
        {
            get => busInterface.BusConnection?.Bus;
            set => busInterface.BusConnection = value?.GetRole(DmxBus.SlaveRole);
        }

        public override int StartAddress
        {
            get => busInterface.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress);
            set => busInterface.SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, value);
        }

        public override void PrepareAutoAddress(List<Guid> sortedDeviceList, List<Guid> desiredBusIds, bool forcePreparation = false, int? startAddress = null, Guid? desiredStartBusId = null)
        {
            // With no universes handed, the run's devices' universes are chosen, in list order.
            this.desiredBusIds = desiredBusIds?.Count > 0 || sortedDeviceList == null ? desiredBusIds
                : sortedDeviceList.Select(id => Device.Model.GetDevice(id)?.FindSoleInterface(DmxSlaveBusInterface.Type)?.BusConnection?.Bus?.ID)
                    .Where(id => id.HasValue).Select(id => id.Value).Distinct().ToList();
            this.desiredStartAddress = startAddress;
            this.desiredStartBusId = desiredStartBusId;
        }

        public override void AutoAddress(SystemDeviceAccessor previousAccessor)
        {
            var previous = previousAccessor as DmxSlaveDeviceAccessor;
            // The settings of the first device of the run travel down the chain.
            desiredBusIds = previous?.desiredBusIds;
            if (previous == null || previous.Bus == null)
            {
                var startBusId = desiredStartBusId ?? desiredBusIds?.FirstOrDefault();
                Bus = startBusId.HasValue ? Device.Model.GetBus(startBusId.Value) : Bus;
                StartAddress = desiredStartAddress ?? 1;
                return;
            }

            var bus = previous.Bus;
            var start = previous.StartAddress + previous.Footprint;
            if (start + Footprint - 1 > bus.GetAttributeValue(DmxBus.AttributeChannels))
            {
                int index = desiredBusIds?.IndexOf(bus.ID) ?? -1;
                var nextId = index >= 0 && index + 1 < desiredBusIds.Count ? desiredBusIds[index + 1] : (Guid?)null;
                bus = nextId.HasValue ? Device.Model.GetBus(nextId.Value) : null;
                start = 1;
            }

            Bus = bus;
            StartAddress = start;
        }

        public override void ClearAddress()
        {
            Bus = null;
            StartAddress = DmxSlaveBusInterface.AttributeStartAddress.Default;
        }
    }
}

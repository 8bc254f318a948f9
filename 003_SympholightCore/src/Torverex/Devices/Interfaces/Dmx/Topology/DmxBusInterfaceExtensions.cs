using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Topology
{
    public static class DmxBusInterfaceExtensions
    {
        /// <summary>
        /// The index of a DMX port among the DMX ports of its device (0 for the first); -1 for an
        /// interface that is no DMX port.
        /// </summary>
        public static int GetDmxOutputIndex(this IBusInterface busInterface)
        {
            if (busInterface?.Device == null || !ReferenceEquals(busInterface.Type, DmxMasterBusInterface.Type))
                return -1;

            return busInterface.Device.GetInterfaces(DmxMasterBusInterface.Type).ToList().IndexOf(busInterface);
        }

        /// <summary>
        /// The DMX ports of a device, in the order GetDmxOutputIndex counts them.
        /// </summary>
        public static IEnumerable<IBusInterface> FindDmxOutputs(this ISystemDevice device)
        {
            return device.GetInterfaces(DmxMasterBusInterface.Type);
        }

        /// <summary>
        /// The DMX inputs of a device (its DMX slave ports).
        /// </summary>
        public static IEnumerable<IBusInterface> FindDmxInputs(this ISystemDevice device)
        {
            return device.GetInterfaces(DmxSlaveBusInterface.Type);
        }
    }
}

using System.Linq;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// Finds the role a bus interface takes on a bus it is to be connected to.
    /// </summary>
    internal static class BusRoleHelper
    {
        /// <summary>
        /// The role of <paramref name="bus"/> for <paramref name="busInterface"/>, or null. For a DMX
        /// input moving to another universe, <paramref name="removeWires"/> tells that its wires
        /// must go, and <paramref name="changeStartAddress"/> with <paramref name="startAddress"/>
        /// where it must start so that its channels fit the universe.
        /// </summary>
        public static IBusRole FindBusRole(IBusInterface busInterface, IBus bus, ref bool removeWires, ref int startAddress, ref bool changeStartAddress)
        {
            if (busInterface == null || bus == null)
            {
                return null;
            }

            var role = bus.Roles.FirstOrDefault(r => (r.Description as BusRoleDescriptor)?.InterfaceType == busInterface.Type);
            if (role == null && busInterface.Type == DmxSlaveBusInterface.Type)
            {
                role = bus.GetRole(DmxBus.SlaveRole);
            }

            if (role != null && busInterface.Type == DmxSlaveBusInterface.Type)
            {
                removeWires = busInterface.BusConnection?.Bus != bus;
                int channels = bus.GetAttributeValue(DmxBus.AttributeChannels);
                int footprint = busInterface.GetAttributeValue(DmxSlaveBusInterface.Footprint);
                int start = busInterface.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress);
                if (start + footprint - 1 > channels)
                {
                    startAddress = System.Math.Max(1, channels - footprint + 1);
                    changeStartAddress = true;
                }
            }

            return role;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// Expands new devices of the system model into the lines they drive.
    /// </summary>
    public static class SystemDeviceExpansion
    {
        /// <summary>
        /// Gives each DMX port of the device that is not on a line yet a DMX line of its own (a
        /// universe), named by its number, with the port as its master. The numbers are taken
        /// from <paramref name="universeIndex"/> on, which is left at the next free number, so
        /// that successive devices get successive universes. Returns the lines made.
        /// </summary>
        public static IEnumerable<IBus> AssignUniversesToPorts(this ISystemDevice device, ref int universeIndex)
        {
            var model = (device as SystemDevice)?.Model;
            if (model == null)
                return new IBus[0];

            var lines = new List<IBus>();
            foreach (var port in device.GetInterfaces(DmxMasterBusInterface.Type).Where(port => port.BusConnection == null))
            {
                var name = universeIndex.ToString(CultureInfo.InvariantCulture);
                universeIndex++;
                var line = model.Create(DmxBus.Type, Guid.NewGuid(), -1, name);
                model.FindUniqueNameComponent(DmxBus.Type)?.RegisterNameWithoutCheck(name);
                port.BusConnection = line.GetRole(DmxBus.MasterRole);
                lines.Add(line);
            }

            return lines;
        }
    }
}

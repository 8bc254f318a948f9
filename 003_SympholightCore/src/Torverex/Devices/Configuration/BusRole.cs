using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A role on a bus (the master or the slaves of a DMX line); its devices are the bus
    /// interfaces of the model's devices connected to it.
    /// </summary>
    public class BusRole : IBusRole
    {
        public BusRole(Bus bus, IBusRoleDescriptor description)
        {
            Bus = bus;
            Description = description;
        }

        public IBus Bus { get; }

        public IBusRoleDescriptor Description { get; }

        public IEnumerable<IBusInterface> Devices
        {
            get
            {
                var model = (Bus as Bus)?.Model;
                if (model == null)
                    return Enumerable.Empty<IBusInterface>();

                return model.Devices.SelectMany(device => device.BusInterfaces)
                    .Where(busInterface => ReferenceEquals(busInterface.BusConnection, this))
                    .ToArray();
            }
        }

        public override string ToString() => Description?.Name;
    }
}

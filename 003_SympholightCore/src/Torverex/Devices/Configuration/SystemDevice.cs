using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A device of the system model, made from a device type.
    /// </summary>
    public class SystemDevice : ISystemDevice
    {
        private static readonly ReadOnlyCollection<IBusInterface> NoBusInterfaces = new ReadOnlyCollection<IBusInterface>(new IBusInterface[0]);
        private static readonly IReadOnlyList<IAttributeAccessorBase> NoAttributes = new IAttributeAccessorBase[0];

        public SystemDevice(SystemModel model, ISystemDeviceType type, Guid id)
        {
            Model = model;
            Type = type;
            ID = id;
        }

        public SystemModel Model { get; }

        public Guid ID { get; }

        public string Name { get; set; }

        public ISystemDeviceType Type { get; }

        public virtual ReadOnlyCollection<IBusInterface> BusInterfaces => NoBusInterfaces;

        public virtual IReadOnlyList<IAttributeAccessorBase> Attributes => NoAttributes;

        public IAttributeAccessorBase FindAttribute(string name)
        {
            return Attributes.FirstOrDefault(attribute => attribute.Descriptor.Identifier == name);
        }

        public IBusInterface FindBusInterface(string name)
        {
            return BusInterfaces.FirstOrDefault(busInterface => busInterface.Descriptor.Name == name);
        }
    }
}

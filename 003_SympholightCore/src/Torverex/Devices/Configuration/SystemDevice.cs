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

        /// <summary>
        /// The attribute that holds a device's name.
        /// </summary>
        public static readonly Attributes.AttributeDescriptor<string> NameAttribute = new Attributes.AttributeDescriptor<string>("Name", null);

        private readonly AttributeAccessor<string> nameAttribute;

        public SystemDevice(SystemModel model, ISystemDeviceType type, Guid id)
        {
            Model = model;
            Type = type;
            ID = id;
            nameAttribute = (AttributeAccessor<string>) NameAttribute.CreateAccessor(this, attribute => Model?.OnAttributeChanged(attribute));
            // A device has its name and the attributes its type names among its descriptors.
            Attributes = new IAttributeAccessorBase[] { nameAttribute }.Concat(((type as SystemDeviceType)?.Descriptors ?? new object[0])
                .OfType<Attributes.AttributeDescriptor>().Select(descriptor => descriptor.CreateAccessor(this, attribute => Model?.OnAttributeChanged(attribute)))).ToArray();
            // A device of a described type has the bus interfaces its type names.
            var busInterfaces = type?.BusInterfaces.OfType<Descriptors.BusInterfaceDescriptor>()
                .Select(descriptor => (IBusInterface) new BusInterface(this, descriptor)).ToList();
            BusInterfaces = busInterfaces == null || busInterfaces.Count == 0 ? NoBusInterfaces : new ReadOnlyCollection<IBusInterface>(busInterfaces);
        }

        public SystemModel Model { get; }

        public Guid ID { get; }

        /// <summary>
        /// The device's name, held by its name attribute: a change is reported as an attribute
        /// change of the model.
        /// </summary>
        public string Name
        {
            get { return nameAttribute.Value; }
            set { nameAttribute.Value = value; }
        }

        object Torverex.Devices.Contracts.Internal.Configuration.Attributes.IAttributedElement.Type => Type;

        public Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IAttributeDescriptorBase NameAttributeDescriptor => NameAttribute;

        public ISystemDeviceType Type { get; }

        public virtual ReadOnlyCollection<IBusInterface> BusInterfaces { get; }

        public virtual IReadOnlyList<IAttributeAccessorBase> Attributes { get; }

        public IAttributeAccessorBase FindAttribute(string name)
        {
            return Attributes.FirstOrDefault(attribute => attribute.Descriptor.Identifier == name);
        }

        public IBusInterface FindSoleInterface(IBusInterfaceType type)
        {
            IBusInterface found = null;
            foreach (var busInterface in BusInterfaces)
            {
                if (!ReferenceEquals(busInterface.Type, type))
                    continue;
                if (found != null)
                    return null;
                found = busInterface;
            }

            return found;
        }

        public ReadOnlyCollection<IBusInterface> GetInterfaces(IBusInterfaceType type)
        {
            return new ReadOnlyCollection<IBusInterface>(BusInterfaces.Where(busInterface => ReferenceEquals(busInterface.Type, type)).ToList());
        }

        public IBusInterface FindBusInterface(string name)
        {
            return BusInterfaces.FirstOrDefault(busInterface => busInterface.Descriptor.Name == name);
        }
    }
}

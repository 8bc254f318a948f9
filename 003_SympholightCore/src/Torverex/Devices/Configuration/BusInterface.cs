using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A bus interface of a device of the system model, made from a descriptor of the device's
    /// type; it carries the attributes of its kind and is connected to at most one bus role.
    /// </summary>
    public class BusInterface : IBusInterface
    {
        private static readonly ReadOnlyCollection<IDeviceFunction> NoFunctions = new ReadOnlyCollection<IDeviceFunction>(new IDeviceFunction[0]);

        private readonly IReadOnlyList<AttributeAccessorBase> attributes;
        private IBusRole busConnection;

        public BusInterface(SystemDevice device, BusInterfaceDescriptor descriptor)
        {
            Device = device ?? throw new ArgumentNullException(nameof(device));
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            attributes = (descriptor.Type?.Attributes ?? new AttributeDescriptor[0])
                .Select(attribute => attribute.CreateAccessor(this, OnAttributeChanged))
                .ToArray();
        }

        public ISystemDevice Device { get; }

        public BusInterfaceDescriptor Descriptor { get; }

        IBusInterfaceDescriptor IBusInterface.Descriptor => Descriptor;

        public IBusInterfaceType Type => Descriptor.Type;

        public IReadOnlyList<IAttributeAccessorBase> Attributes => attributes;

        /// <summary>
        /// A bus interface has no ID of its own: that of its device.
        /// </summary>
        Guid Torverex.Devices.Contracts.Internal.Configuration.Attributes.IAttributedElement.ID => Device.ID;

        object Torverex.Devices.Contracts.Internal.Configuration.Attributes.IAttributedElement.Type => Type;

        /// <summary>
        /// A bus interface is named by its device type, not by an attribute.
        /// </summary>
        public IAttributeDescriptorBase NameAttributeDescriptor => null;

        public ReadOnlyCollection<IDeviceFunction> Functions => NoFunctions;

        /// <summary>
        /// Setting it disconnects the interface from its former role and connects it to the new
        /// one; the model reports both.
        /// </summary>
        public IBusRole BusConnection
        {
            get { return busConnection; }
            set
            {
                var former = busConnection;
                if (ReferenceEquals(former, value))
                    return;

                busConnection = value;
                var model = (Device as SystemDevice)?.Model;
                if (former != null)
                    model?.OnConnectionChanged(former, this, false);
                if (value != null)
                    model?.OnConnectionChanged(value, this, true);
            }
        }

        public IAttributeAccessorBase FindAttribute(string name)
        {
            return attributes.FirstOrDefault(attribute => attribute.Descriptor.Identifier == name);
        }

        public IDeviceFunction FindFunction(string name)
        {
            return Functions.FirstOrDefault(function => function.Class?.Name == name);
        }

        public AttributeAccessor<T> GetAttribute<T>(AttributeDescriptor<T> descriptor)
        {
            return attributes.OfType<AttributeAccessor<T>>().FirstOrDefault(attribute => ReferenceEquals(attribute.Descriptor, descriptor))
                   ?? attributes.OfType<AttributeAccessor<T>>().FirstOrDefault(attribute => attribute.Descriptor.Identifier == descriptor?.Identifier);
        }

        public T GetAttributeValue<T>(AttributeDescriptor<T> descriptor)
        {
            var attribute = GetAttribute(descriptor);
            return attribute != null ? attribute.Value : descriptor.Default;
        }

        public void SetAttributeValue<T>(AttributeDescriptor<T> descriptor, T value)
        {
            var attribute = GetAttribute(descriptor);
            if (attribute != null)
                attribute.Value = value;
        }

        public bool TryGetAttributeValue<T>(AttributeDescriptor<T> descriptor, out T value)
        {
            var attribute = GetAttribute(descriptor);
            value = attribute != null ? attribute.Value : default(T);
            return attribute != null;
        }

        public override string ToString() => Descriptor.Name;

        private void OnAttributeChanged(AttributeAccessorBase attribute)
        {
            (Device as SystemDevice)?.Model?.OnAttributeChanged(attribute);
        }
    }
}

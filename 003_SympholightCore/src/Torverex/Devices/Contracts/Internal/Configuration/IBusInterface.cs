using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// An interface of a device to a bus, with the functions it carries.
    /// </summary>
    public interface IBusInterface : IAttributedElement
    {
        ISystemDevice Device { get; }

        IBusInterfaceDescriptor Descriptor { get; }

        /// <summary>
        /// The kind of the interface (its descriptor's kind).
        /// </summary>
        Types.IBusInterfaceType Type { get; }

        /// <summary>
        /// The value of one of the interface's attributes; the descriptor's default when it has none
        /// of it.
        /// </summary>
        T GetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor);

        /// <summary>
        /// One of the interface's attributes; null when it has none of it.
        /// </summary>
        Torverex.Devices.Configuration.AttributeAccessor<T> GetAttribute<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor);

        /// <summary>
        /// Sets one of the element's attributes; an attribute the element does not have is not set.
        /// </summary>
        void SetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor, T value);

        /// <summary>
        /// Reads one of the element's attributes; false when the element does not have it.
        /// </summary>
        bool TryGetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor, out T value);

        /// <summary>
        /// Gets or sets the bus role the interface is connected to; null when it is not connected.
        /// </summary>
        IBusRole BusConnection { get; set; }

        ReadOnlyCollection<IDeviceFunction> Functions { get; }

        IDeviceFunction FindFunction(string name);
    }
}

using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;

namespace Torverex.Devices.Contracts.Internal.Configuration.Attributes
{
    /// <summary>
    /// An element of the system model that carries attributes (a device, a bus, an interface or a
    /// function).
    /// </summary>
    public interface IAttributedElement
    {
        /// <summary>
        /// The ID of the element (of a bus interface: of its device).
        /// </summary>
        System.Guid ID { get; }

        /// <summary>
        /// The element's type (a device type, bus type or bus interface type).
        /// </summary>
        object Type { get; }

        /// <summary>
        /// The descriptor of the attribute that holds the element's name; null for an element
        /// without a name.
        /// </summary>
        Descriptors.IAttributeDescriptorBase NameAttributeDescriptor { get; }

        IReadOnlyList<IAttributeAccessorBase> Attributes { get; }

        /// <summary>
        /// Finds the attribute with the identifier <paramref name="name"/>; null if there is none.
        /// </summary>
        IAttributeAccessorBase FindAttribute(string name);
    }
}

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
        IReadOnlyList<IAttributeAccessorBase> Attributes { get; }

        /// <summary>
        /// Finds the attribute with the identifier <paramref name="name"/>; null if there is none.
        /// </summary>
        IAttributeAccessorBase FindAttribute(string name);
    }
}

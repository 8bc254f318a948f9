using System;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// A bus of the system model, connecting the interfaces of devices.
    /// </summary>
    public interface IBus : IAttributedElement
    {
        Guid ID { get; }

        string Name { get; set; }

        /// <summary>
        /// The system model the bus belongs to.
        /// </summary>
        ISystemModel Model { get; }

        IBusType Type { get; }

        ReadOnlyCollection<IBusRole> Roles { get; }

        IBusRole FindRole(string name);

        /// <summary>
        /// The role of the bus that the descriptor describes; null when the bus has none of it.
        /// </summary>
        IBusRole GetRole(Descriptors.IBusRoleDescriptor role);

        /// <summary>
        /// The value of one of the bus's attributes; the descriptor's default when it has none of
        /// it.
        /// </summary>
        T GetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor);

        /// <summary>
        /// Sets one of the element's attributes; an attribute the element does not have is not set.
        /// </summary>
        void SetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor, T value);

        /// <summary>
        /// Reads one of the element's attributes; false when the element does not have it.
        /// </summary>
        bool TryGetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor, out T value);
    }
}

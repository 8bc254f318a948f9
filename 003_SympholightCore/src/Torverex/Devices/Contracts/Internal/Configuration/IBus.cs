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

        string Name { get; }

        IBusType Type { get; }

        ReadOnlyCollection<IBusRole> Roles { get; }

        IBusRole FindRole(string name);

        /// <summary>
        /// The role of the bus that the descriptor describes; null when the bus has none of it.
        /// </summary>
        IBusRole GetRole(Descriptors.IBusRoleDescriptor role);
    }
}

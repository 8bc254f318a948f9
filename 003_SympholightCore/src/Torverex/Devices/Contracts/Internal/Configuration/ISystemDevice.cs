using System;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// A device of the system model.
    /// </summary>
    public interface ISystemDevice : IAttributedElement
    {
        Guid ID { get; }

        string Name { get; set; }

        ISystemDeviceType Type { get; }

        /// <summary>
        /// The system model the device belongs to.
        /// </summary>
        Torverex.Devices.Configuration.SystemModel Model { get; }

        ReadOnlyCollection<IBusInterface> BusInterfaces { get; }

        /// <summary>
        /// Finds the bus interface with the descriptor name <paramref name="name"/>; null if there is none.
        /// </summary>
        IBusInterface FindBusInterface(string name);

        /// <summary>
        /// The one bus interface of the device of the given kind; null when it has none or more
        /// than one.
        /// </summary>
        IBusInterface FindSoleInterface(IBusInterfaceType type);

        /// <summary>
        /// The bus interfaces of the device of the given kind.
        /// </summary>
        ReadOnlyCollection<IBusInterface> GetInterfaces(IBusInterfaceType type);
    }
}

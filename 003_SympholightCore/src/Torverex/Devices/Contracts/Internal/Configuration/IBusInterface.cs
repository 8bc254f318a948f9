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
        /// Gets or sets the bus role the interface is connected to; null when it is not connected.
        /// </summary>
        IBusRole BusConnection { get; set; }

        ReadOnlyCollection<IDeviceFunction> Functions { get; }

        IDeviceFunction FindFunction(string name);
    }
}

namespace Torverex.Devices.Contracts.Internal.Configuration.Descriptors
{
    /// <summary>
    /// Describes an interface of a device type to a bus; the name tells the interfaces of a device
    /// apart.
    /// </summary>
    public interface IBusInterfaceDescriptor
    {
        string Name { get; }

        /// <summary>
        /// The text shown for the interface.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The kind of the interface.
        /// </summary>
        Types.IBusInterfaceType Type { get; }
    }
}

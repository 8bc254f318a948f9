using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration.Descriptors
{
    /// <summary>
    /// A bus interface a device type gives its devices: its name on the device (a port name) and
    /// its kind.
    /// </summary>
    public sealed class BusInterfaceDescriptor : IBusInterfaceDescriptor
    {
        /// <summary>
        /// A descriptor of an interface that is a kind of its own, with no attributes.
        /// </summary>
        public BusInterfaceDescriptor(string name)
            : this(name, new BusInterfaceType(name))
        {
        }

        public BusInterfaceDescriptor(string name, BusInterfaceType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        /// <summary>
        /// The table of display texts is not part of this source tree, so the text is the name.
        /// </summary>
        public string Description => Name;

        public BusInterfaceType Type { get; }

        IBusInterfaceType IBusInterfaceDescriptor.Type => Type;

        public override string ToString() => Name;
    }
}

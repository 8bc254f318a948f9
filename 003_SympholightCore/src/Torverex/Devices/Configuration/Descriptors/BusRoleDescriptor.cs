using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Configuration.Descriptors
{
    /// <summary>
    /// A role a bus interface takes on a bus (the master or a slave of a DMX line), named.
    /// </summary>
    public sealed class BusRoleDescriptor : IBusRoleDescriptor
    {
        public BusRoleDescriptor(string name, BusInterfaceType interfaceType = null, int cardinality = int.MaxValue)
        {
            Name = name;
            Cardinality = cardinality;
            InterfaceType = interfaceType;
        }

        public string Name { get; }

        public int Cardinality { get; }

        /// <summary>
        /// The kind of bus interface that takes the role (null where none is named).
        /// </summary>
        public BusInterfaceType InterfaceType { get; }

        public override string ToString() => Name;
    }
}

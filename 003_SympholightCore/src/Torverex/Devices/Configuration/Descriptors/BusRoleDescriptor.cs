using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Configuration.Descriptors
{
    /// <summary>
    /// A role a bus interface takes on a bus (the master or a slave of a DMX line), named.
    /// </summary>
    public sealed class BusRoleDescriptor : IBusRoleDescriptor
    {
        public BusRoleDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}

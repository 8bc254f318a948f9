using System.Collections.Generic;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A kind of bus interface, with the attributes each interface of the kind carries.
    /// </summary>
    public sealed class BusInterfaceType : IBusInterfaceType
    {
        public BusInterfaceType(string name, params AttributeDescriptor[] attributes)
        {
            Name = name;
            Attributes = attributes ?? new AttributeDescriptor[0];
        }

        public string Name { get; }

        public IReadOnlyList<AttributeDescriptor> Attributes { get; }

        public override string ToString() => Name;
    }
}

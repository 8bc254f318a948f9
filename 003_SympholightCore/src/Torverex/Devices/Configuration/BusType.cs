using System.Collections.Generic;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A kind of bus of the system model (a DMX line, a DALI line...), with the roles interfaces
    /// take on it and the attributes each bus of the kind carries.
    /// </summary>
    public sealed class BusType : IBusType
    {
        public BusType(string name)
            : this(name, new IBusRoleDescriptor[0], new AttributeDescriptor[0])
        {
        }

        public BusType(string name, IBusRoleDescriptor[] roles, AttributeDescriptor[] attributes)
        {
            Name = name;
            Roles = roles ?? new IBusRoleDescriptor[0];
            Attributes = attributes ?? new AttributeDescriptor[0];
        }

        public string Name { get; }

        public IReadOnlyList<IBusRoleDescriptor> Roles { get; }

        public IReadOnlyList<AttributeDescriptor> Attributes { get; }

        public override string ToString() => Name;
    }
}

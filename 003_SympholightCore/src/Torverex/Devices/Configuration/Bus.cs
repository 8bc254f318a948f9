using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A bus of the system model, made from a bus type.
    /// </summary>
    public class Bus : IBus
    {
        private static readonly ReadOnlyCollection<IBusRole> NoRoles = new ReadOnlyCollection<IBusRole>(new IBusRole[0]);
        private static readonly IReadOnlyList<IAttributeAccessorBase> NoAttributes = new IAttributeAccessorBase[0];

        public Bus(SystemModel model, IBusType type, Guid id, string name)
        {
            Model = model;
            Type = type;
            ID = id;
            Name = name;
        }

        public SystemModel Model { get; }

        public Guid ID { get; }

        public string Name { get; set; }

        public IBusType Type { get; }

        public virtual ReadOnlyCollection<IBusRole> Roles => NoRoles;

        public virtual IReadOnlyList<IAttributeAccessorBase> Attributes => NoAttributes;

        public IAttributeAccessorBase FindAttribute(string name)
        {
            return Attributes.FirstOrDefault(attribute => attribute.Descriptor.Identifier == name);
        }

        public IBusRole FindRole(string name)
        {
            return Roles.FirstOrDefault(role => role.Description.Name == name);
        }
    }
}

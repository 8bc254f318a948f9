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

        /// <summary>
        /// The attribute that holds a bus's name.
        /// </summary>
        public static readonly Attributes.AttributeDescriptor<string> NameAttribute = new Attributes.AttributeDescriptor<string>("Name", null);

        private readonly AttributeAccessor<string> nameAttribute;

        public Bus(SystemModel model, IBusType type, Guid id, string name)
        {
            Model = model;
            Type = type;
            ID = id;
            nameAttribute = (AttributeAccessor<string>) NameAttribute.CreateAccessor(this, attribute => Model?.OnAttributeChanged(attribute));
            nameAttribute.Initialize(name);
            // A bus of a described kind has the roles and attributes of its kind.
            if (type is BusType busType)
            {
                Roles = new ReadOnlyCollection<IBusRole>(busType.Roles.Select(role => (IBusRole) new BusRole(this, role)).ToList());
                Attributes = new IAttributeAccessorBase[] { nameAttribute }
                    .Concat(busType.Attributes.Select(attribute => (IAttributeAccessorBase) attribute.CreateAccessor(this, changed => Model?.OnAttributeChanged(changed))))
                    .ToArray();
            }
            else
            {
                Roles = NoRoles;
                Attributes = new IAttributeAccessorBase[] { nameAttribute };
            }
        }

        public SystemModel Model { get; }

        ISystemModel IBus.Model => Model;

        public Guid ID { get; }

        /// <summary>
        /// The bus's name, held by its name attribute.
        /// </summary>
        public string Name
        {
            get { return nameAttribute.Value; }
            set { nameAttribute.Value = value; }
        }

        object Torverex.Devices.Contracts.Internal.Configuration.Attributes.IAttributedElement.Type => Type;

        public Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IAttributeDescriptorBase NameAttributeDescriptor => NameAttribute;

        public IBusType Type { get; }

        public virtual ReadOnlyCollection<IBusRole> Roles { get; }

        public virtual IReadOnlyList<IAttributeAccessorBase> Attributes { get; }

        public IAttributeAccessorBase FindAttribute(string name)
        {
            return Attributes.FirstOrDefault(attribute => attribute.Descriptor.Identifier == name);
        }

        public IBusRole FindRole(string name)
        {
            return Roles.FirstOrDefault(role => role.Description.Name == name);
        }

        public AttributeAccessor<T> GetAttribute<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor)
        {
            return Attributes.OfType<AttributeAccessor<T>>().FirstOrDefault(attribute => ReferenceEquals(attribute.Descriptor, descriptor))
                   ?? Attributes.OfType<AttributeAccessor<T>>().FirstOrDefault(attribute => attribute.Descriptor.Identifier == descriptor?.Identifier);
        }

        public T GetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor)
        {
            var attribute = GetAttribute(descriptor);
            return attribute != null ? attribute.Value : descriptor.Default;
        }

        public void SetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor, T value)
        {
            var attribute = GetAttribute(descriptor);
            if (attribute != null)
                attribute.Value = value;
        }

        public bool TryGetAttributeValue<T>(Torverex.Devices.Configuration.Attributes.AttributeDescriptor<T> descriptor, out T value)
        {
            var attribute = GetAttribute(descriptor);
            value = attribute != null ? attribute.Value : default(T);
            return attribute != null;
        }

        public IBusRole GetRole(Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IBusRoleDescriptor role)
        {
            return Roles.FirstOrDefault(busRole => ReferenceEquals(busRole.Description, role))
                   ?? (role == null ? null : FindRole(role.Name));
        }
    }
}

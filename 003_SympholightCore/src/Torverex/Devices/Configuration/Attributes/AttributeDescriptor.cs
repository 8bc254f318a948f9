using System;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Configuration.Attributes
{
    /// <summary>
    /// An attribute elements of the system model carry: its identifier, the type of its value and
    /// the value it has until set.
    /// </summary>
    public class AttributeDescriptor : IAttributeDescriptorBase
    {
        public AttributeDescriptor(string identifier, Type valueType, object defaultValue)
        {
            Identifier = identifier;
            ValueType = valueType;
            DefaultValue = defaultValue;
        }

        public string Identifier { get; }

        /// <summary>
        /// The table of display texts is not part of this source tree, so the text is the identifier
        /// (as <see cref="Contracts.Internal.Configuration.LocalizationStrings"/>).
        /// </summary>
        public string Description => Identifier;

        public Type ValueType { get; }

        public object DefaultValue { get; }

        /// <summary>
        /// Makes the attribute of one element; <paramref name="changed"/> is told of each change
        /// of its value.
        /// </summary>
        internal virtual AttributeAccessorBase CreateAccessor(Contracts.Internal.Configuration.Attributes.IAttributedElement owner, Action<AttributeAccessorBase> changed)
        {
            return new AttributeAccessor<object>(new AttributeDescriptor<object>(Identifier, DefaultValue), owner, changed);
        }

        public override string ToString() => Identifier;
    }

    /// <summary>
    /// An attribute with a value of type <typeparamref name="T"/>.
    /// </summary>
    public class AttributeDescriptor<T> : AttributeDescriptor
    {
        public AttributeDescriptor(string identifier, T defaultValue)
            : base(identifier, typeof(T), defaultValue)
        {
            Default = defaultValue;
        }

        public T Default { get; }

        internal override AttributeAccessorBase CreateAccessor(Contracts.Internal.Configuration.Attributes.IAttributedElement owner, Action<AttributeAccessorBase> changed)
        {
            return new AttributeAccessor<T>(this, owner, changed);
        }
    }
}

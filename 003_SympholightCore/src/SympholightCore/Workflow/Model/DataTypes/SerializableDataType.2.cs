/*
 * Generic block data type for values implementing ISerializableData, and each closed type such as
 * SerializableDataType<X> has its own Instance. The private constructor uses reflection to require
 * a public constructor taking one string on the value type, and throws InvalidOperationException
 * otherwise. Conversion from other types is turned off. The remaining overrides build ports,
 * properties and descriptors typed by TSerializableType.
 */
namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using System.Collections.Generic;
    using Torverex.Base.Data.Serialization;
    using Torverex.Base.Utils;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public sealed class SerializableDataType<TSerializableType> : ValueTypeBlockDataType<TSerializableType> where TSerializableType : ISerializableData
    {
        public static SerializableDataType<TSerializableType> Instance = new SerializableDataType<TSerializableType>();

        /// <summary>
        /// Instance is set by a static field initializer, so a missing string constructor surfaces
        /// as TypeInitializationException on first use of that closed type, and the type stays
        /// unusable afterwards.
        /// </summary>
        private SerializableDataType() : base(A.h.amm(9982), false, SerializableSerializer<TSerializableType>.Instance)
        {
            // GetConstructor with a one-element array matches only public instance constructors
            // whose single parameter is string. A constructor taking object, or one with extra
            // optional parameters, does not count.
            if (typeof(TSerializableType).GetConstructor(new[] { typeof(string) }) == (System.Reflection.ConstructorInfo)null)
            {
                throw new InvalidOperationException(A.h.amm(8763));
            }
        }

        public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description)
        {
            return new A.ax((DataPortDescriptor)description, owner);
        }

        public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The descriptor must be a SerializableBlockPropertyDescriptor of the same
            // TSerializableType, otherwise the cast throws InvalidCastException.
            var propertyDescriptor = (SerializableBlockPropertyDescriptor<TSerializableType>)description;
            return new A.at<TSerializableType>(propertyDescriptor, owner, propertyDescriptor.InitialValue);
        }

        protected override bool CheckCanConvert(Type from)
        {
            return false;
        }

        protected override TSerializableType DoConvert<TOtherType>(TOtherType other)
        {
            // Throws InvalidOperationException on every call, in line with CheckCanConvert
            // accepting no type.
            throw new InvalidOperationException();
        }

        internal override RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor)
        {
            return new RuntimeDataPort<TSerializableType>(block, (DataPortDescriptor)descriptor, this);
        }

        internal override RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var propertyDescriptor = (SerializableBlockPropertyDescriptor<TSerializableType>)descriptor;
            return new A.bs<TSerializableType>(block, propertyDescriptor, propertyDescriptor.InitialValue);
        }

        internal override BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor)
        {
            // Same remove-then-add rewrite as the other types, keeping descriptor.Type in the set
            // even when it is this instance.
            var hashSet = descriptor.DataTypes != null ? new HashSet<BlockDataType>(descriptor.DataTypes) : new HashSet<BlockDataType>();
            hashSet.Remove(Instance);
            hashSet.Add(descriptor.Type);
            // default(TSerializableType) is null for a reference type and a default-initialised
            // struct otherwise.
            return new SerializableBlockPropertyDescriptor<TSerializableType>(descriptor.Identifier, descriptor.DisplayName, default(TSerializableType), descriptor.Access, descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(hashSet));
        }
    }
}

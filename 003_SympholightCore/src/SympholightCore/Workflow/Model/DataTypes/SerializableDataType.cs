/*
 * Block data type for values of a type T that serializes itself: text goes through
 * SerializableSerializer<T>, and the type builds design-time and runtime ports and properties for
 * T. Each T gets one static Instance, and the constructor throws unless T has a public constructor
 * taking a single string. Because the throw happens in a static field initializer, a T without
 * that constructor fails with a TypeInitializationException when the type is first used.
 * Conversion from other .NET types is switched off. CreateConvertedDescriptor rebuilds a
 * design-time property descriptor as a typed runtime descriptor.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data.Serialization;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// The block data type for values that serialize themselves and can be created from a string.
    /// </summary>
    /// <typeparam name="T">The serializable .NET type of the values</typeparam>
    sealed class SerializableDataType<T> : SerializerBlockDataTypeBase<T>
        where T : ISerializableData
    {
        SerializableDataType()
            : base(DataTypeIdentifiers.Serializable, false, SerializableSerializer<T>.Instance)
        {
            if (typeof(T).GetConstructor(new[] { typeof(string) }) == null)
            {
                throw new InvalidOperationException("The serializable data type requires a constructor that takes a string");
            }
        }

        public static SerializableDataType<T> Instance = new SerializableDataType<T>();

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new A.ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws InvalidCastException unless the descriptor is a
            // SerializableBlockPropertyDescriptor<T>; its InitialValue seeds the design-time
            // property.
            var typedDescription = (SerializableBlockPropertyDescriptor<T>)description;
            return new A.SerializableDesignTimeBlockProperty<T>(typedDescription, owner, typedDescription.InitialValue);
        }

        /// <summary>
        /// CanConvertFromRuntime and CanConvertFromDesignTime in the base class both route here, so
        /// neither direction accepts any .NET type.
        /// </summary>
        protected override bool CanConvert(Type type)
        {
            return false;
        }

        protected override T ConvertRuntime<TValue>(TValue value)
        {
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor portDescriptor, IPortAttribute[] portAttributes)
        {
            return new RuntimeDataPort<T>(owner, (DataPortDescriptor)portDescriptor, this, portAttributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor)
        {
            var typedDescription = (SerializableBlockPropertyDescriptor<T>)propertyDescriptor;
            return new SerializableRuntimeBlockProperty<T>(owner, typedDescription, typedDescription.InitialValue);
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor propertyDescriptor)
        {
            // The new list keeps the original data types, drops this type and adds the
            // descriptor's own Type. The set removes duplicates, and a null list starts empty.
            // Example: data types [Serializable, X] with Type Y become {X, Y}.
            var dataTypes = propertyDescriptor.DataTypes != null ? new HashSet<IBlockDataType>(propertyDescriptor.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(propertyDescriptor.Type);

            // The runtime descriptor starts from default(T), not from the design-time initial
            // value.
            var runtimeDescriptor = new SerializableBlockPropertyDescriptor<T>(
                propertyDescriptor.Identifier,
                propertyDescriptor.DisplayName,
                default(T),
                propertyDescriptor.Access,
                propertyDescriptor.Description,
                propertyDescriptor.Category,
                System.Linq.Enumerable.ToArray(dataTypes));

            // Copying the attributes carries the original descriptor's settings over to the
            // runtime descriptor.
            runtimeDescriptor.SetAttributes(propertyDescriptor.GetAttributes());

            return runtimeDescriptor;
        }
    }
}

using System;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Internal;

namespace Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock
{
    /// <summary>
    /// Data type whose design-time and runtime values have the same type; text goes through one
    /// serializer. Derived types say which other value types they take and how.
    /// </summary>
    internal abstract class ValueDataTypeDescriptorBase<T> : A.ValueTypeBlockDataType<T>
    {
        protected ValueDataTypeDescriptorBase(string name, bool isNumeric, IValueTypeSerializer<T> serializer)
            : base(name, isNumeric, serializer)
        {
        }

        /// <summary>
        /// Tells whether a value of the type can be converted to T.
        /// </summary>
        protected abstract bool CanConvertFromObjectInternal(Type type);

        /// <summary>
        /// Converts a value whose type CanConvertFromObjectInternal accepted.
        /// </summary>
        protected abstract T ConvertFromObjectInternal<TValue>(TValue value);

        /// <summary>
        /// Builds a descriptor of this data type from a descriptor of another one.
        /// </summary>
        public abstract BlockPropertyDescriptor ConvertToPropertyCapableDataType(BlockPropertyDescriptor source);

        protected sealed override bool CheckCanConvert(Type type)
        {
            return CanConvertFromObjectInternal(type);
        }

        protected sealed override T DoConvert<TValue>(TValue value)
        {
            return ConvertFromObjectInternal(value);
        }

        public sealed override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            return ConvertToPropertyCapableDataType(description);
        }

        protected static TValue ConstrainToMinAndMax<TValue>(TValue value, TValue min, TValue max) where TValue : IComparable<TValue>
        {
            return Clamp(value, min, max);
        }
    }
}

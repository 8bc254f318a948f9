using System;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// This is a base class for block data types that apply a common serializer to represent design time values as text.
    /// </summary>
    /// <typeparam name="T">The .NET class or struct type that is used for design time and runtime values</typeparam>
    internal abstract class SerializerBlockDataTypeBase<T> : A.BlockDataType<T, T>
    {
        /// <summary>
        /// The same serializer handles design-time and runtime text, so both forms of a value are
        /// always identical.
        /// </summary>
        readonly IValueTypeSerializer<T> _serializer;

        /// <summary>
        /// This method is used to determine whether a .NET type can be used (meaning 'can be converted') to the block data type
        /// </summary>
        /// <param name="type">A .NET type that is compared to the block data type</param>
        /// <returns>True if the type is compatible with this block data type, false otherwise</returns>
        protected abstract bool CanConvert(Type type);

        /// <summary>
        /// This is reached only after CanConvert has accepted the value's type. Subclasses that
        /// reject every type may simply throw here.
        /// </summary>
        protected abstract T ConvertRuntime<TValue>(TValue value);

        protected SerializerBlockDataTypeBase(string identifier, bool valuesAreStrings, IValueTypeSerializer<T> serializer)
            : base(identifier, valuesAreStrings)
        {
            _serializer = serializer;
        }

        public sealed override string GetTextValueForDesignTime(T value)
        {
            return _serializer.GetTextValue(value);
        }

        public sealed override string GetTextValueForRuntime(T value)
        {
            return _serializer.GetTextValue(value);
        }

        public sealed override bool ParseTextValueForDesignTime(string textValue, T fallbackValue, out T value)
        {
            return _serializer.ParseTextValue(textValue, false, fallbackValue, out value);
        }

        public sealed override bool ParseTextValueForRuntime(string textValue, T fallbackValue, out T value)
        {
            return _serializer.ParseTextValue(textValue, false, fallbackValue, out value);
        }

        public bool CanConvertType(Type type)
        {
            return CanConvertRuntime(type);
        }

        /// <summary>
        /// A null input yields default(T) without consulting CanConvert. Any other input must pass
        /// CanConvertType, or an InvalidOperationException is thrown before ConvertRuntime runs.
        /// </summary>
        public T Convert<TValue>(TValue value)
        {
            if (value == null)
            {
                return default(T);
            }

            if (!CanConvertType(value.GetType()))
            {
                throw new InvalidOperationException($"Cannot convert from {typeof(TValue)} to {RuntimeValueType}");
            }

            return ConvertRuntime(value);
        }

        /// <summary>
        /// A changed value is pushed straight back into the runtime property, scoped to the owner
        /// that caused the change.
        /// </summary>
        protected sealed override void ApplyValue(T value, RuntimeBlockProperty<T> runtimeProperty, object owner)
        {
            runtimeProperty.UpdatePropertyFromOwner(owner, value);
        }

        protected override bool CanConvertFromRuntime(Type type)
        {
            return CanConvert(type);
        }

        protected override bool CanConvertFromDesignTime(Type type)
        {
            return CanConvert(type);
        }

        protected override object ConvertFromDesignTime<TValue>(TValue value)
        {
            return ConvertRuntime(value);
        }

        protected override object ConvertFromRuntime<TValue>(TValue value)
        {
            return ConvertRuntime(value);
        }
    }
}

using Torverex.Base.Data.Serialization;
using Torverex.Base.Extensions;
using System;
using StaticContentHandlers;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Model.DataTypes
{
	/// <summary>
	/// Implements a block data type where the runtime and design time value types are the same.
	/// </summary>
	/// <typeparam name="TValueType">The type of value for this block data type.</typeparam>
	public abstract class ValueTypeBlockDataType<TValueType> : BlockDataType<TValueType, TValueType>
	{
		private readonly IValueTypeSerializer<TValueType> valueSerializer;

		#region Construction

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="name">The name of this block data type.</param>
		/// <param name="isNumericType">Whether or not this block data type represents a numeric type.</param>
		/// <param name="serializer">The serializer to use for serialization and deserialization.</param>
		protected ValueTypeBlockDataType(string name, bool isNumericType, IValueTypeSerializer<TValueType> serializer)
			: base(name, isNumericType)
		{
			valueSerializer = serializer;
		}

		#endregion

		/// <inheritdoc />
		public sealed override string GetTextValueForDesignTime(TValueType value)
		{
			// Design time and runtime share one value type here, so both directions use the same
			// serializer and give the same text for the same value.
			return valueSerializer.GetTextValue(value);
		}

		/// <inheritdoc />
		public sealed override string GetTextValueForRuntime(TValueType value)
		{
			return valueSerializer.GetTextValue(value);
		}

		/// <inheritdoc />
		public sealed override bool ParseTextValueForDesignTime(string textValue, TValueType fallbackValue, out TValueType value)
		{
			// Design time and runtime parsing pass identical arguments, so a text parses the same
			// way in either context.
			return valueSerializer.ParseTextValue(textValue, false, fallbackValue, out value);
		}

		/// <inheritdoc />
		public sealed override bool ParseTextValueForRuntime(string textValue, TValueType fallbackValue, out TValueType value)
		{
			return valueSerializer.ParseTextValue(textValue, false, fallbackValue, out value);
		}

		/// <summary>
		/// Indicates whether or not this block data type supports conversion from the given other type to this type.
		/// </summary>
		/// <param name="from">The other type to check if this block data type supports conversion from.</param>
		/// <returns>Whether or not this block data type supports conversion to the given other type.</returns>
		public bool CanConvert(Type from)
		{
			// CheckCanConvertDesignTime and CheckCanConvertRuntime both call CheckCanConvert, so
			// the runtime check gives the same answer as the design-time one.
			return CanConvertRuntime(from);
		}

		/// <summary>
		/// Converts the given other value to this block data type.
		/// </summary>
		/// <typeparam name="TOtherType">The value type of the other value.</typeparam>
		/// <param name="from">The other value.</param>
		/// <returns>The converted value.</returns>
		/// <exception cref="InvalidOperationException">Thrown if this block data type does not support conversion from the given other type to this type.</exception>
		public TValueType Convert<TOtherType>(TOtherType from)
		{
			// A null input skips the conversion check and returns the default, so it never throws.
			if (from.IsNotNull())
			{
				// The check uses the value's actual type, not TOtherType, so a value passed as
				// object is accepted when its real type converts.
				if (CanConvert(from.GetType()).Not())
				{
					throw new InvalidOperationException(string.Format(StringResources.GetString(10172), typeof(TOtherType), RuntimeValueType));
				}
				return DoConvert(from);
			}

			// This is null for reference types and zero or the equivalent for value types.
			return default(TValueType);
		}

		/// <inheritdoc />
		protected sealed override void AssignDesignTimePropertyValueToRuntime(TValueType designTimeValue, RuntimeBlockProperty<TValueType> target, object securityToken)
		{
			// The types are equal, so the design-time value goes to the runtime property
			// unchanged.
			target.UpdatePropertyFromOwner(securityToken, designTimeValue);
		}

		/// <inheritdoc />
		protected override bool CheckCanConvertDesignTime(Type from)
		{
			return CheckCanConvert(from);
		}

		/// <inheritdoc />
		protected override bool CheckCanConvertRuntime(Type from)
		{
			return CheckCanConvert(from);
		}

		/// <summary>
		/// Checks whether or not this runtime block data type supports conversion from the given other type to this type.
		/// </summary>
		/// <param name="from">The other type to check if this block data type supports conversion from.</param>
		/// <returns>Whether or not this block data type supports conversion to the given other type.</returns>
		protected abstract bool CheckCanConvert(Type from);

		/// <inheritdoc />
		protected override object DoConvertDesignTime<TOtherType>(TOtherType from)
		{
			// The converted value is returned boxed as object.
			return DoConvert(from);
		}

		/// <inheritdoc />
		protected override object DoConvertRuntime<TOtherType>(TOtherType from)
		{
			return DoConvert(from);
		}

		/// <summary>
		/// Converts the given other value to this block data type.
		/// </summary>
		/// <typeparam name="TOtherType">The value type of the other value.</typeparam>
		/// <param name="other">The other value.</param>
		/// <returns>The converted value.</returns>
		protected abstract TValueType DoConvert<TOtherType>(TOtherType other);
	}
}

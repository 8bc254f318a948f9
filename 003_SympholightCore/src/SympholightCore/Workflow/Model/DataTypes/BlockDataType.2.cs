using Torverex.Base.Extensions;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.DataTypes
{
	/// <summary>
	/// Base class for implementation of block data types with two distinct value types, one for design time and one for runtime.
	/// </summary>
	/// <typeparam name="TDesignTimeValueType">The type of value for data that exists at design time.</typeparam>
	/// <typeparam name="TRuntimeValueType">The type of value for data that exists at runtime.</typeparam>
	public abstract class BlockDataType<TDesignTimeValueType, TRuntimeValueType> : BlockDataType,
		IDesignTimeBlockDataType<TDesignTimeValueType>, IRuntimeBlockDataType<TRuntimeValueType>
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="name">The name of this block data type.</param>
		/// <param name="isNumericType">Whether or not this block data type represents a numeric value.</param>
		protected BlockDataType(string name, bool isNumericType)
			: base(name, typeof(TDesignTimeValueType), typeof(TRuntimeValueType), isNumericType)
		{
		}

		#endregion Construction

		/// <inheritdoc />
		public sealed override string GetTextValueFromPort(RuntimePort port)
		{
			// A direct cast throws InvalidCastException if the port carries a different value
			// type. A null port passes the cast and is handled below.
			var dataPort = (RuntimeDataPort<TRuntimeValueType>) port;

			if (dataPort.IsNull())
			{
				// Only a null port gets here, and it yields null instead of text.
				return null;
			}

			// Port values always use the runtime formatting, even where a design-time formatter
			// exists.
			return GetTextValueForRuntime(dataPort.CurrentValue);
		}

		/// <inheritdoc cref="IDesignTimeBlockDataType.GetTextValueForDesignTime" />
		public abstract string GetTextValueForDesignTime(TDesignTimeValueType value);

		/// <inheritdoc cref="IDesignTimeBlockDataType.ParseTextValueForDesignTime" />
		public abstract bool ParseTextValueForDesignTime(string textValue, TDesignTimeValueType fallbackValue, out TDesignTimeValueType value);

		/// <inheritdoc cref="IRuntimeBlockDataType.GetTextValueForRuntime" />
		public abstract string GetTextValueForRuntime(TRuntimeValueType value);

		/// <inheritdoc cref="IRuntimeBlockDataType.ParseTextValueForRuntime" />
		public abstract bool ParseTextValueForRuntime(string textValue, TRuntimeValueType fallbackValue, out TRuntimeValueType value);

		/// <inheritdoc />
		internal sealed override void PushDesignTimeValueToRuntime(DesignTimeBlockProperty property, RuntimeBlockProperty target, object securityToken)
		{
			// Both casts throw InvalidCastException when the property or target was made for a
			// different value type. A null property throws when its Value is read.
			AssignDesignTimePropertyValueToRuntime(((DesignTimeBlockProperty<TDesignTimeValueType>) property).Value, (RuntimeBlockProperty<TRuntimeValueType>) target, securityToken);
		}

		/// <summary>
		/// Assigns the given design time property value to the given runtime property.
		/// </summary>
		/// <param name="designTimeValue">The design time value to assign.</param>
		/// <param name="target">The runtime property to assign the value to.</param>
		/// <param name="securityToken">The security token to use for the assignment.</param>
		protected abstract void AssignDesignTimePropertyValueToRuntime(TDesignTimeValueType designTimeValue, RuntimeBlockProperty<TRuntimeValueType> target, object securityToken);
	}
}

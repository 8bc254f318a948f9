/*
 * Block data type for arrays of time-value pairs that works only as a block property. Creating a
 * port, converting a descriptor or converting a runtime value throws NotSupportedException. Text
 * goes through TimeValuePairArraySerializer, either as one string through the base class or as a
 * list of per-element strings through the design-time array interface. The type creates a
 * DesignTimeTimeValuePairArrayDataType at design time and a TimeValuePairArrayRuntimeBlockProperty
 * at runtime.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
	sealed class TimeValuePairArrayDataType : SerializerBlockDataTypeBase<TimeValuePair[]>,
		IDesignTimeBlockArrayDataType<TimeValuePair[]>
	{
		TimeValuePairArrayDataType()
			: base(DataTypeIdentifiers.TimeValuePairArray, false, TimeValuePairArraySerializer.Instance)
		{
		}

		public static TimeValuePairArrayDataType Instance = new TimeValuePairArrayDataType();

		/// <summary>
		/// The base class routes CanConvertFromRuntime and CanConvertFromDesignTime here, so no
		/// .NET type counts as convertible.
		/// </summary>
		protected override bool CanConvert(Type type)
		{
			return false;
		}

		protected override TimeValuePair[] ConvertRuntime<T>(T value)
		{
			throw new NotSupportedException();
		}

		public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
		{
			throw new NotSupportedException();
		}

		public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
		{
			var typedDescription = (BlockPropertyDescriptor<TimeValuePair[], TimeValuePair[]>)description;
			return new DesignTimeTimeValuePairArrayDataType(typedDescription, owner, typedDescription.InitialValue);
		}

		public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor portDescriptor, IPortAttribute[] portAttributes)
		{
			throw new NotSupportedException();
		}

		public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor)
		{
			var typedDescription = (BlockPropertyDescriptor<TimeValuePair[], TimeValuePair[]>)propertyDescriptor;
			return new TimeValuePairArrayRuntimeBlockProperty(owner, typedDescription, typedDescription.InitialValue);
		}

		/// <summary>
		/// A property of this type cannot pass through descriptor conversion, because this call
		/// always throws.
		/// </summary>
		public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor propertyDescriptor)
		{
			throw new NotSupportedException();
		}

		public IList<string> GetTextValuesForDesignTime(TimeValuePair[] value)
		{
			return TimeValuePairArraySerializer.Instance.GetTextValues(value);
		}

		public bool ParseTextValuesForDesignTime(IReadOnlyList<string> textValues, TimeValuePair[] fallbackValue, out TimeValuePair[] value)
		{
			// A null list parses to a null array and an empty list to an empty array. Otherwise
			// every string must parse, or the result is null.
			return TimeValuePairArraySerializer.Instance.ParseTextValues(textValues, false, fallbackValue, out value);
		}
	}
}

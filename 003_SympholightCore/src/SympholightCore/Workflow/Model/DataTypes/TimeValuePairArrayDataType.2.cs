/*
 * Supplies the singleton data type for arrays of time/value pairs, usable only as block
 * properties. Port creation, conversion and CreateAlternateDesignTimeBlockPropertyDescriptor all
 * throw NotSupportedException. Design-time editing sees the array as a list of strings through
 * IDesignTimeBlockArrayDataType. TimeValuePairArraySerializer formats and parses those strings,
 * and the same serializer is given to the base class.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes {
	/// <summary Text="true">
	/// Describes the time/value array data type.
	/// </summary>
	public sealed class TimeValuePairArrayDataType : ValueTypeBlockDataType<TimeValuePair[]>, IDesignTimeBlockArrayDataType<TimeValuePair[]> {
		/// <summary>
		/// Private, so Instance is the only object of this type.
		/// </summary>
		private TimeValuePairArrayDataType()
			: base(
				"SympholightCore.TimeValueArray",
				false,
				TimeValuePairArraySerializer.Instance) { }

		/// <summary Text="true">
		/// The unique, singleton Instance of this data type.
		/// </summary>
		public static TimeValuePairArrayDataType Instance = new TimeValuePairArrayDataType();

		/// <summary Ignore="true" />
		public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description) {
			// Time/value arrays are never carried over ports, at design time or at runtime.
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<TimeValuePair[]>)description;
			// Both property factories start from the descriptor's initial value.
			return new TimeValuePairArrayDesignTimeBlockProperty(casted, owner, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override RuntimePort CreateDesignTimeInstance(RuntimeBlock owner, PortDescriptor description) {
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		internal override RuntimeBlockProperty CreateDesignTimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<TimeValuePair[]>)description;
			return new TimeValuePairArrayRuntimeBlockProperty(owner, casted, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override BlockPropertyDescriptor CreateAlternateDesignTimeBlockPropertyDescriptor(BlockPropertyDescriptor descriptor) {
			// Unlike the int array type, no other descriptor can be turned into a time/value array
			// descriptor.
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvert(Type from) {
			// No type converts into this one, and DoConvert throws if it is reached.
			return false;
		}

		/// <summary Ignore="true" />
		protected override TimeValuePair[] DoConvert<TOtherType>(TOtherType other) {
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		public IList<string> GetTextValuesForDesignTime(TimeValuePair[] value) {
			// Turning the array into text is left entirely to the serializer.
			return TimeValuePairArraySerializer.Instance.GetTextValues(value);
		}

		/// <summary Ignore="true" />
		public bool ParseTextValuesForDesignTime(IReadOnlyList<string> textValues, TimeValuePair[] fallbackValue, out TimeValuePair[] value) {
			// Parsing is delegated to the serializer, passing the caller's fallback along
			// unchanged.
			return TimeValuePairArraySerializer.Instance.ParseTextValues(textValues, false, fallbackValue, out value);
		}
	}
}

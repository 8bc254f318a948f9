/*
 * Supplies the singleton data type for int arrays, usable only as block properties. Both port
 * factories and DoConvert throw NotSupportedException, and no other type converts into it. Through
 * IDesignTimeBlockArrayDataType it also exposes the value as a list of strings for design-time
 * editing. IntArraySerializer does both the formatting and the parsing, and the same serializer
 * instance is given to the base class.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes {
	/// <summary Text="true">
	/// Describes the int array data type.
	/// </summary>
	public class IntArrayDataType : ValueTypeBlockDataType<int[]>, IDesignTimeBlockArrayDataType<int[]> {
		/// <summary>
		/// Private constructor, so the static Instance is the only object of this type.
		/// </summary>
		private IntArrayDataType()
			: base(
				"SympholightCore.IntArray",
				false,
				IntArraySerializer.Instance) { }

		/// <summary Text="true">
		/// The unique, singleton Instance of this data type.
		/// </summary>
		public static IntArrayDataType Instance = new IntArrayDataType();

		/// <summary Ignore="true" />
		public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description) {
			// Arrays are not carried over ports, either at design time or at runtime.
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<int[]>)description;
			return new DesignTimeIntArrayBlockProperty(casted, owner, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override RuntimePort CreateDesignTimeInstance(RuntimeBlock owner, PortDescriptor description) {
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		internal override RuntimeBlockProperty CreateDesignTimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<int[]>)description;
			// The runtime property starts from the descriptor's initial value, as the design-time
			// one does.
			return new IntArrayRuntimeBlockProperty(owner, casted, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override BlockPropertyDescriptor CreateAlternateDesignTimeBlockPropertyDescriptor(BlockPropertyDescriptor descriptor) {
			// Rebuilds the accepted type list: copy the descriptor's types (or start empty),
			// remove this type, then add the descriptor's own type. The HashSet drops any
			// duplicates.
			var dataTypes = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
			dataTypes.Remove(IntArrayDataType.Instance);
			dataTypes.Add(descriptor.Type);
			// The new descriptor starts with an empty array rather than the original descriptor's
			// initial value.
			return new IntArrayBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, new int[] { }, descriptor.Access,
				descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(dataTypes));
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvert(Type from) {
			return false;
		}

		/// <summary Ignore="true" />
		protected override int[] DoConvert<TOtherType>(TOtherType other) {
			throw new NotSupportedException();
		}

		/// <summary Ignore="true" />
		public IList<string> GetTextValuesForDesignTime(int[] value) {
			// Formatting is left entirely to the serializer, and this type adds nothing to it.
			return IntArraySerializer.Instance.GetTextValues(value);
		}

		/// <summary Ignore="true" />
		public bool ParseTextValuesForDesignTime(IReadOnlyList<string> textValues, int[] fallbackValue, out int[] value) {
			// Parsing is delegated with the caller's fallback passed along unchanged.
			return IntArraySerializer.Instance.ParseTextValues(textValues, false, fallbackValue, out value);
		}
	}
}

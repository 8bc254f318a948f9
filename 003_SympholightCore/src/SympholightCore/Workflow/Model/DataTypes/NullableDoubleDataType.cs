/*
 * Supplies the singleton data type for nullable doubles, used on data ports and as block
 * properties at design time and at runtime. Unlike the other value types in these files, it
 * accepts conversion: CheckCanConvert admits long, int and float sources, and DoConvert widens
 * them to double. The base class receives NullableDoubleSerializer and a true flag, where the
 * other types here pass false.
 */
using System;
using System.Linq;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes {
	/// <summary Text="true">
	/// Describes the nullable double data type.
	/// </summary>
	public sealed class NullableDoubleDataType : ValueTypeBlockDataType<double?> {
		/// <summary>
		/// Private, so Instance is the only object of this type.
		/// </summary>
		private NullableDoubleDataType()
			: base(
				"SympholightCore.NullableDouble",
				true,
				NullableDoubleSerializer.Instance) { }

		/// <summary Text="true">
		/// The unique, singleton Instance of this data type.
		/// </summary>
		public static NullableDoubleDataType Instance = new NullableDoubleDataType();

		/// <summary Ignore="true" />
		public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description) {
			return new DesignTimeDataPort<double?>((DataPortDescriptor)description, owner);
		}

		/// <summary Ignore="true" />
		public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<double?>)description;
			return new NullableDoubleDesignTimeBlockProperty(casted, owner, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvert(Type from) {
			// Only these three source types are accepted. Any other type, including decimal and
			// string, is rejected.
			return from == typeof(long) || from == typeof(int) || from == typeof(float);
		}

		/// <summary Ignore="true" />
		protected override double? DoConvert<TOtherType>(TOtherType other) {
			return new double?(Convert.ToDouble(other));
		}

		/// <summary Ignore="true" />
		internal override RuntimePort CreateDesignTimeInstance(RuntimeBlock owner, PortDescriptor description) {
			return new RuntimeDataPort<double?>(owner, (DataPortDescriptor)description, this);
		}

		/// <summary Ignore="true" />
		internal override RuntimeBlockProperty CreateDesignTimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<double?>)description;
			return new NullableDoubleRuntimeBlockProperty(owner, casted, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override BlockPropertyDescriptor CreateAlternateDesignTimeBlockPropertyDescriptor(BlockPropertyDescriptor descriptor) {
			var dataTypes = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
			dataTypes.Remove(NullableDoubleDataType.Instance);
			dataTypes.Add(descriptor.Type);
			// Accepted types are rebuilt as for the other value types. The new descriptor's
			// initial value is 0, not null.
			return new NullableDoubleBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, new double?(0), descriptor.Access,
				descriptor.Description, descriptor.Category, dataTypes.ToArray());
		}
	}
}

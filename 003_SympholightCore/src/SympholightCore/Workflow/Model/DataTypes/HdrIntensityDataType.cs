/*
 * Supplies the singleton data type for HdrIntensity values, usable on data ports and as block
 * properties at design time and at runtime. Text handling comes from HdrIntensitySerializer, which
 * is passed to the base class, and no conversion from other types is offered.
 * CreateAlternateDesignTimeBlockPropertyDescriptor rebuilds an existing descriptor as an
 * HdrIntensity one.
 */
using System;
using System.Linq;
using Torverex.Scripting.Compatibility;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes {
	/// <summary Text="true">
	/// Describes the RAW18 intensity data type.
	/// </summary>
	public sealed class HdrIntensityDataType : ValueTypeBlockDataType<HdrIntensity> {
		/// <summary>
		/// Private, so the static Instance below stays the only object of this type.
		/// </summary>
		private HdrIntensityDataType()
			: base(
				"SympholightCore.HdrIntensity",
				false,
				HdrIntensitySerializer.Instance) { }

		/// <summary Text="true">
		/// The unique, singleton Instance of this data type.
		/// </summary>
		public static HdrIntensityDataType Instance = new HdrIntensityDataType();

		/// <summary Ignore="true" />
		public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description) {
			return new DesignTimeDataPort<HdrIntensity>((DataPortDescriptor)description, owner);
		}

		/// <summary Ignore="true" />
		public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<HdrIntensity>)description;
			// The design-time property starts from the descriptor's own initial value, as the
			// runtime property does below.
			return new HdrIntensityDesignTimeBlockProperty(casted, owner, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		protected override bool CheckCanConvert(Type from) {
			// Returning false rejects every source type, and DoConvert below throws if it is
			// reached anyway.
			return false;
		}

		/// <summary Ignore="true" />
		protected override HdrIntensity DoConvert<TOtherType>(TOtherType other) {
			throw new InvalidOperationException();
		}

		/// <summary Ignore="true" />
		internal override RuntimePort CreateDesignTimeInstance(RuntimeBlock owner, PortDescriptor description) {
			return new RuntimeDataPort<HdrIntensity>(owner, (DataPortDescriptor)description, this);
		}

		/// <summary Ignore="true" />
		internal override RuntimeBlockProperty CreateDesignTimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description) {
			var casted = (BlockPropertyDescriptor<HdrIntensity>)description;
			return new HdrIntensityRuntimeBlockProperty(owner, casted, casted.InitialValue);
		}

		/// <summary Ignore="true" />
		internal override BlockPropertyDescriptor CreateAlternateDesignTimeBlockPropertyDescriptor(BlockPropertyDescriptor descriptor) {
			// Builds the set of accepted data types: copy the descriptor's list (or start empty),
			// drop this type, then add the descriptor's own type. For a descriptor of type X
			// listing {HdrIntensity, Y}, the result is {X, Y}, and the set also removes any
			// duplicates.
			var dataTypes = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
			dataTypes.Remove(HdrIntensityDataType.Instance);
			dataTypes.Add(descriptor.Type);
			// Identifier, name, access, description and category carry over, but the initial value
			// is reset to HdrIntensity.None.
			return new HdrIntensityBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, HdrIntensity.None, descriptor.Access,
				descriptor.Description, descriptor.Category, dataTypes.ToArray());
		}
	}
}

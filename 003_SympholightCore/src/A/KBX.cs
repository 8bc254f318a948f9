/*
 * Singleton data type for BitArray values, built on UEK<BitArray> with BitArraySerializer and
 * marked non-numeric. It creates XNX design-time ports, VTX design-time properties,
 * RuntimeDataPort<BitArray> runtime ports and GEK runtime properties, casting property descriptors
 * to the BitArray-to-BitArray form, so a descriptor of another shape throws InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class KBX : UEK<BitArray>
	{
		public static KBX js = new KBX();

		private KBX()
			: base(UPJ.E(10995), false, BitArraySerializer.Instance)
		{
		}

		public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
		{
			return new XNX((DataPortDescriptor)description, owner);
		}

		public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
		{
			BlockPropertyDescriptor<BitArray, BitArray> blockPropertyDescriptor = (BlockPropertyDescriptor<BitArray, BitArray>)description;
			return new VTX(blockPropertyDescriptor, owner, blockPropertyDescriptor.InitialValue);
		}

		/// <summary>
		/// Accepts no foreign type for conversion; M throws InvalidOperationException if it is
		/// called anyway.
		/// </summary>
		protected override bool E(Type type)
		{
			return false;
		}

		protected override BitArray M<TValue>(TValue value)
		{
			throw new InvalidOperationException();
		}

		public override RuntimePort K(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
		{
			return new RuntimeDataPort<BitArray>(block, (DataPortDescriptor)descriptor, this, attributes);
		}

		public override RuntimeBlockProperty K(RuntimeBlock block, BlockPropertyDescriptor descriptor)
		{
			BlockPropertyDescriptor<BitArray, BitArray> propertyDescriptor = (BlockPropertyDescriptor<BitArray, BitArray>)descriptor;
			return new GEK(block, propertyDescriptor, propertyDescriptor.InitialValue);
		}

		/// <summary>
		/// Rebuilds the descriptor as a BitArrayBlockPropertyDescriptor: the allowed types are
		/// copied into a set (empty when null), this singleton is removed and the descriptor's own
		/// Type added, so duplicates collapse; the initial value becomes a one-bit BitArray.
		/// </summary>
		public override BlockPropertyDescriptor J(BlockPropertyDescriptor descriptor)
		{
			HashSet<IBlockDataType> dataTypes = (descriptor.DataTypes != null) ? new HashSet<IBlockDataType>(descriptor.DataTypes) : new HashSet<IBlockDataType>();
			dataTypes.Remove(js);
			dataTypes.Add(descriptor.Type);
			return new BitArrayBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, new BitArray(1), descriptor.Access, descriptor.Description, descriptor.Category, dataTypes.ToArray());
		}
	}
}

/*
 * Abstract base for block data types: it holds a name, a design-time and a runtime CLR value type
 * and a numeric flag, and maps its concrete subclass to a category. Subclasses supply factories
 * for design-time and runtime ports and properties, plus the conversion hooks. ConvertDesignTime
 * and ConvertRuntime return null for null, accept an exact value-type match or any type the U or P
 * hook allows, throw otherwise, and leave the conversion itself to D or F.
 */
using System;
using Torverex.Base.Data;
using Torverex.Base.Data.Serialization;
using Torverex.Base.Utils;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal abstract class JBX : IRuntimeBlockDataType, IBlockDataType
	{
		private readonly bool isNumericType;

		private readonly string name;

		private readonly Type designTimeValueType;

		private readonly Type runtimeValueType;

		public bool IsNumericType => isNumericType;

		public string Name => name;

		public Type DesignTimeValueType => designTimeValueType;

		public Type RuntimeValueType => runtimeValueType;

		/// <summary>
		/// Tested in order: OBX or VBX give Number, NBX gives Text, GBX gives Bool, and any other
		/// subclass gives Object.
		/// </summary>
		public BlockDataTypeCategory DataTypeCategory
		{
			get
			{
				if (this is OBX || this is VBX)
				{
					return BlockDataTypeCategory.Number;
				}
				if (this is NBX)
				{
					return BlockDataTypeCategory.Text;
				}
				if (this is GBX)
				{
					return BlockDataTypeCategory.Bool;
				}
				return BlockDataTypeCategory.Object;
			}
		}

		public abstract IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description);

		public abstract IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description);

		public abstract string GetTextValueFromPort(RuntimePort port);

		/// <summary>
		/// U and P are asked only when the incoming type differs from the design-time or runtime
		/// value type respectively.
		/// </summary>
		protected abstract bool U(Type type);

		protected abstract bool P(Type type);

		/// <summary>
		/// D and F receive only non-null values that have passed the matching CanConvert check.
		/// </summary>
		protected abstract object D<TValue>(TValue value);

		protected abstract object F<TValue>(TValue value);

		public abstract RuntimePort K(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes);

		public abstract RuntimeBlockProperty K(RuntimeBlock block, BlockPropertyDescriptor descriptor);

		public abstract BlockPropertyDescriptor J(BlockPropertyDescriptor descriptor);

		public abstract void O(IDesignTimeBlockProperty designTimeProperty, RuntimeBlockProperty runtimeProperty, object value);

		protected JBX(string name, Type designTimeValueType, Type runtimeValueType, bool isNumericType)
		{
			this.name = name;
			this.designTimeValueType = designTimeValueType;
			this.runtimeValueType = runtimeValueType;
			this.isNumericType = isNumericType;
		}

		public override string ToString()
		{
			return Name;
		}

		public bool CanConvertDesignTime(Type from)
		{
			if (!(DesignTimeValueType == from))
			{
				return U(from);
			}
			return true;
		}

		public bool CanConvertRuntime(Type from)
		{
			if (!(RuntimeValueType == from))
			{
				return P(from);
			}
			return true;
		}

		public object ConvertDesignTime<TOtherType>(TOtherType from)
		{
			// Null returns null before any type check, so null is accepted by every data type.
			if (from != null)
			{
				if (!CanConvertDesignTime(from.GetType()))
				{
					// Formatted with the incoming type and the target design-time type as its two
					// arguments.
					throw new InvalidOperationException(string.Format(UPJ.E(11010), from.GetType(), DesignTimeValueType));
				}
				return D(from);
			}
			return null;
		}

		public object ConvertRuntime<TOtherType>(TOtherType from)
		{
			if (from != null)
			{
				if (!CanConvertRuntime(from.GetType()))
				{
					throw new InvalidOperationException(string.Format(UPJ.E(11010), from.GetType(), RuntimeValueType));
				}
				return F(from);
			}
			return null;
		}
	}
}

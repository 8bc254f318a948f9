/*
 * Binds BitArray-valued block properties to the shared data type held in
 * A.BitArrayBlockDataType.Instance, so every such descriptor reports that same type for
 * design-time and runtime values.
 */
using System;
using System.Collections;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	internal static class BitArrayBlockProperty
	{
		public static readonly IBlockDataType<BitArray, BitArray> Type = A.BitArrayBlockDataType.Instance;
	}

	public sealed class BitArrayBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<BitArray>
	{
		/// <summary>
		/// Passes the shared type to the base, and the given value becomes the initial value.
		/// </summary>
		public BitArrayBlockPropertyDescriptor(string identifier, string displayName, BitArray value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, BitArrayBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}
	}
}

/*
 * Describes block properties of an enumeration type, each typed by
 * EnumDataType<TEnumType>.Instance.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	internal static class EnumBlockProperty<TEnumType> where TEnumType : struct, IConvertible
	{
		/// <summary>
		/// A static field of a generic class exists once per closed type, so each TEnumType has its
		/// own field.
		/// </summary>
		public static readonly IBlockDataType<TEnumType, TEnumType> Type = SympholightCore.Content.Workflow.EnumDataType<TEnumType>.Instance;
	}

	public sealed class EnumBlockPropertyDescriptor<TEnumType> : ValueTypeBlockPropertyDescriptor<TEnumType> where TEnumType : struct, IConvertible
	{
		public EnumBlockPropertyDescriptor(string identifier, string displayName, TEnumType value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, EnumBlockProperty<TEnumType>.Type, value, access, description, category, additionalDataTypes)
		{
		    // The struct and IConvertible constraints also admit types such as int, so enums are
		    // enforced here at run time. This check runs only after the base constructor has
		    // completed.
		    if (!typeof(TEnumType).IsEnum)
		    {
		        throw new ArgumentException("Provided type is not an enumeration.");
		    }
		}
	}
}

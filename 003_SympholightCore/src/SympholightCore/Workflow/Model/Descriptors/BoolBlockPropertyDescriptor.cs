using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// Holds the shared bool data type instance for bool property descriptors.
	/// </summary>
	internal static class BoolBlockProperty
	{
		public static readonly ValueTypeBlockDataType<bool> Type = BoolBlockDataType.Instance;
	}

	/// <summary>
	/// Describes a bool block property; category defaults to null.
	/// </summary>
	public sealed class BoolBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<bool>
	{
		public BoolBlockPropertyDescriptor(string identifier, string displayName, bool value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, BoolBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}
	}
}

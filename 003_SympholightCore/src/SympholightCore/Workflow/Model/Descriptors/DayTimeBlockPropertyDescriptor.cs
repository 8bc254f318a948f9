using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// Uses the DayTime data type, which differs from the DateTime one even though both hold
	/// System.DateTime.
	/// </summary>
	internal static class DayTimeBlockProperty
	{
		public static readonly ValueTypeBlockDataType<System.DateTime> Type = DayTimeBlockDataType.Instance;
	}

	/// <summary>
	/// Describes a time-of-day property stored as DateTime but typed with the DayTime data type.
	/// </summary>
	public sealed class DayTimeBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<System.DateTime>
	{
		public DayTimeBlockPropertyDescriptor(string identifier, string displayName, System.DateTime value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, DayTimeBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}
	}
}

/*
 * Describes properties holding a full System.DateTime, typed by DateTimeBlockProperty.Type. The
 * given value becomes the initial value assigned to new design-time instances.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	public sealed class DateTimeBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<System.DateTime>
	{
		public DateTimeBlockPropertyDescriptor(string identifier, string displayName, System.DateTime value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, DateTimeBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}
	}
}

/*
 * Describes properties that also store a System.DateTime but are typed by
 * DayTimeBlockProperty.Type, so they differ from DateTimeBlockPropertyDescriptor by data type
 * rather than by CLR type.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	public sealed class DayTimeBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<System.DateTime>
	{
		public DayTimeBlockPropertyDescriptor(string identifier, string displayName, System.DateTime value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, DayTimeBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}
	}
}

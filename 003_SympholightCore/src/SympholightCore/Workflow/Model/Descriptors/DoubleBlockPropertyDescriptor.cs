/*
 * Supplies the shared double data type and the descriptor for double-valued block properties, one
 * of whose constructors ties the property to a port.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	public static class DoubleBlockProperty
	{
		/// <summary>
		/// A single DoubleDataType instance serves every double property, for both design-time and
		/// runtime values.
		/// </summary>
		public static readonly IBlockDataType<double, double> Type = SympholightCore.Content.Workflow.DoubleDataType.Instance;
	}
	public class DoubleBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<double>
	{
		public DoubleBlockPropertyDescriptor(string identifier, string displayName, double value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, DoubleBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}

		/// <summary>
		/// Category becomes null and no additional data types are added, and only the port link is
		/// extra.
		/// </summary>
		public DoubleBlockPropertyDescriptor(string identifier, string displayName, double value, WorkflowPropertyAccess access, IPortDescriptor dependsOnPortDescriptor, string description) : this(identifier, displayName, value, access, description)
		{
			DependsOnPortDescriptor = dependsOnPortDescriptor;
		}
	}
}

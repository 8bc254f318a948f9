/*
 * Describes boolean block properties, each typed by BoolBlockProperty.Type for design-time and
 * runtime values, with an optional link to a port.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	public sealed class BoolBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<bool>
	{
		public BoolBlockPropertyDescriptor(string identifier, string displayName, bool value, WorkflowPropertyAccess access, string description = null, string category = null, params IBlockDataType[] additionalDataTypes) : base(identifier, displayName, BoolBlockProperty.Type, value, access, description, category, additionalDataTypes)
		{

		}

		/// <summary>
		/// Chains to the first constructor with category null and no additional data types, then
		/// records the port the property depends on.
		/// </summary>
		public BoolBlockPropertyDescriptor(string identifier, string displayName, bool value, WorkflowPropertyAccess access, IPortDescriptor dependsOnPortDescriptor, string description) : this(identifier, displayName, value, access, description)
		{
			DependsOnPortDescriptor = dependsOnPortDescriptor;
		}
	}
}

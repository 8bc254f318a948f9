/*
 * Describes a string property with its data type from A.StringBlockProperty.DataType; description
 * and category are optional and default to null, and the class is not sealed.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public class StringBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<string>
{
    public StringBlockPropertyDescriptor(string identifier, string displayName, string value, WorkflowPropertyAccess access, string description = null, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.StringBlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}

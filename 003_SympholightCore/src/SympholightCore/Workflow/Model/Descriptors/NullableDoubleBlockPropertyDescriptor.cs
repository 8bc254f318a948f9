/*
 * Describes a nullable double property, so its initial value may be null, with the data type taken
 * from A.NullableDoubleBlockProperty.DataType; the class is not sealed and forwards every argument
 * to its base.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public class NullableDoubleBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<double?>
{
    public NullableDoubleBlockPropertyDescriptor(string identifier, string displayName, double? value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.NullableDoubleBlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}

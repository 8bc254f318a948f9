/*
 * Describes a long-valued property whose data type comes from A.Int64BlockProperty.DataType; the
 * remaining constructor arguments, including the optional category and extra data types, go
 * straight to the base.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class Int64BlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<long>
{
    public Int64BlockPropertyDescriptor(string identifier, string displayName, long value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.Int64BlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}

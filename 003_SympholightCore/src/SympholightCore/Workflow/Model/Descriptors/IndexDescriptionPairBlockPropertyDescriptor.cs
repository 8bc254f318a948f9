/*
 * Describes a property holding an IndexDescriptionPair. It fixes
 * IndexDescriptionPairDataType.Instance as the data type and forwards the identifier, display
 * name, initial value, access, description, optional category and extra data types to the base.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class IndexDescriptionPairBlockPropertyDescriptor : ValueDescriptionPairBlockPropertyDescriptor<IndexDescriptionPair>
{
    public IndexDescriptionPairBlockPropertyDescriptor(string identifier, string displayName, IndexDescriptionPair initialValue, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, IndexDescriptionPairDataType.Instance, initialValue, access, description, category, additionalDataTypes)
    {
    }
}

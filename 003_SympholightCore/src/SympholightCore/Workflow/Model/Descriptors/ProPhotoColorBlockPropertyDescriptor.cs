/*
 * Describes a ProPhotoColor property with its data type from
 * A.ProPhotoColorBlockProperty.DataType, passing the identifier, display name, initial value,
 * access, description, optional category and extra data types to the base.
 */
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class ProPhotoColorBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<ProPhotoColor>
{
    public ProPhotoColorBlockPropertyDescriptor(string identifier, string displayName, ProPhotoColor value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.ProPhotoColorBlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}

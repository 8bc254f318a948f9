/*
 * Describes an int array property whose data type is taken from A.IntArrayBlockProperty.DataType.
 * Unlike most descriptors here, the class is not sealed, so it can be subclassed.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public class IntArrayBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<int[]>
{
    public IntArrayBlockPropertyDescriptor(string identifier, string displayName, int[] value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.IntArrayBlockProperty.DataType, value, access, description, category, additionalDataTypes)
    {
    }
}

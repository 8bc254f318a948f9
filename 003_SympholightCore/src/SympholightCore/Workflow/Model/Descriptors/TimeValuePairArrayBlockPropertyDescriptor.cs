/*
 * Describes a property holding an array of TimeValuePair, with TimeValuePairArrayDataType.Instance
 * as its data type and every other constructor argument forwarded unchanged to the value-type
 * base.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class TimeValuePairArrayBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<TimeValuePair[]>
{
    public TimeValuePairArrayBlockPropertyDescriptor(string identifier, string displayName, TimeValuePair[] value, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, TimeValuePairArrayDataType.Instance, value, access, description, category, additionalDataTypes)
    {
    }
}

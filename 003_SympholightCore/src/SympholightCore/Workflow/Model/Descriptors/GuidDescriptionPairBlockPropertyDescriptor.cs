/*
 * Describes a property holding a GuidDescriptionPair, with GuidDescriptionPairDataType.Instance
 * fixed as its data type and every other argument passed unchanged to the value-description-pair
 * base. Any additionalDataTypes are forwarded too, and category defaults to null.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Descriptor for a GuidDescriptionPair property, using the GuidDescriptionPair data type.
/// </summary>
public sealed class GuidDescriptionPairBlockPropertyDescriptor : ValueDescriptionPairBlockPropertyDescriptor<GuidDescriptionPair>
{
    public GuidDescriptionPairBlockPropertyDescriptor(string identifier, string displayName, GuidDescriptionPair initialValue, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, GuidDescriptionPairDataType.Instance, initialValue, access, description, category, additionalDataTypes)
    {
    }
}

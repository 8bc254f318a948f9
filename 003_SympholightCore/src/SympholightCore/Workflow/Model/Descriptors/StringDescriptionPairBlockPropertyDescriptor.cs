/*
 * Describes a StringDescriptionPair property, passing
 * A.StringDescriptionPairBlockProperty.DataType as the data type and every other constructor
 * argument, including the optional category and extra data types, unchanged to the
 * value-description-pair base.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class StringDescriptionPairBlockPropertyDescriptor : ValueDescriptionPairBlockPropertyDescriptor<StringDescriptionPair>
{
    public StringDescriptionPairBlockPropertyDescriptor(string identifier, string displayName, StringDescriptionPair initialValue, WorkflowPropertyAccess access, string description, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, A.StringDescriptionPairBlockProperty.DataType, initialValue, access, description, category, additionalDataTypes)
    {
    }
}

/*
 * Abstract base for descriptors whose value is a ValueDescriptionPair subtype, as the generic
 * constraint requires. It adds no behaviour and forwards the data type, initial value and
 * remaining arguments to ValueTypeBlockPropertyDescriptor.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public abstract class ValueDescriptionPairBlockPropertyDescriptor<TValueType> : ValueTypeBlockPropertyDescriptor<TValueType> where TValueType : ValueDescriptionPair
{
    protected ValueDescriptionPairBlockPropertyDescriptor(string identifier, string displayName, IBlockDataType<TValueType, TValueType> type, TValueType initialValue, WorkflowPropertyAccess access, string description, string category, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, type, initialValue, access, description, category, additionalDataTypes)
    {
    }
}

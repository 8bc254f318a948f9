/*
 * Abstract base for property descriptors whose design-time and runtime values share one type: it
 * sets both type arguments of BlockPropertyDescriptor to TValueType and forwards every constructor
 * argument unchanged.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public abstract class ValueTypeBlockPropertyDescriptor<TValueType> : BlockPropertyDescriptor<TValueType, TValueType>
{
    protected ValueTypeBlockPropertyDescriptor(string identifier, string displayName, IBlockDataType<TValueType, TValueType> type, TValueType initialValue, WorkflowPropertyAccess access, string description, string category, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, type, initialValue, access, description, category, additionalDataTypes)
    {
    }
}

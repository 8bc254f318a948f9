/*
 * Describes a property whose value type implements ISerializableData, with
 * SerializableDataType<TSerializableType>.Instance as its data type. The constructor also requires
 * the type to have a public constructor that takes a single string, and throws
 * InvalidOperationException otherwise; this check runs only after the base constructor has
 * finished.
 */
using System;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class SerializableBlockPropertyDescriptor<TSerializableType> : ValueTypeBlockPropertyDescriptor<TSerializableType> where TSerializableType : ISerializableData
{
    public SerializableBlockPropertyDescriptor(string identifier, string displayName, TSerializableType value, WorkflowPropertyAccess access, string description = null, string category = null, params IBlockDataType[] additionalDataTypes)
        : base(identifier, displayName, SerializableDataType<TSerializableType>.Instance, value, access, description, category, additionalDataTypes)
    {
        if (typeof(TSerializableType).GetConstructor(new Type[1] { typeof(string) }) == null)
        {
            throw new InvalidOperationException(A.OPS.K(11024));
        }
    }
}

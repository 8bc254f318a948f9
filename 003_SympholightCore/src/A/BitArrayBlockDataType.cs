/*
 * Defines the block data type for BitArray values: it builds design-time and runtime ports and
 * properties for BitArray and reports no other type as convertible. Its factory methods cast the
 * incoming descriptors to BitArray-specific descriptor types, so they expect descriptors made for
 * this type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A;

internal sealed class BitArrayBlockDataType : ValueTypeBlockDataType<BitArray>
{
    /// <summary>
    /// Private, so Instance is the only object created; the name comes from OPS.K and values are
    /// serialized with BitArraySerializer.
    /// </summary>
    private BitArrayBlockDataType()
        : base(OPS.K(11196), isNumeric: false, BitArraySerializer.Instance)
    {
    }

    /// <summary>
    /// Shared instance, and also the entry that CreateConvertedDescriptor removes from the list of
    /// extra data types.
    /// </summary>
    public static BitArrayBlockDataType Instance = new BitArrayBlockDataType();

    public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
    {
        return new ValueDesignTimeDataPort((SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor)description, owner);
    }

    public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description)
    {
        // The cast throws InvalidCastException unless the descriptor was built as
        // BlockPropertyDescriptor<BitArray, BitArray>; its InitialValue seeds the new property.
        SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<BitArray, BitArray> obj = (SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<BitArray, BitArray>)description;
        return new BitArrayDesignTimeBlockProperty(obj, owner, obj.InitialValue);
    }

    /// <summary>
    /// Reports every type as not convertible to BitArray, and DoConvert matches this by throwing if
    /// it is reached.
    /// </summary>
    protected override bool CheckCanConvert(Type type)
    {
        return false;
    }

    protected override BitArray DoConvert<T0>(T0 value)
    {
        throw new InvalidOperationException();
    }

    public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes)
    {
        return new SympholightCore.Workflow.Engine.RuntimeDataPort<BitArray>(owner, (SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor)description, this, attributes);
    }

    public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description)
    {
        SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<BitArray, BitArray> blockPropertyDescriptor = (SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<BitArray, BitArray>)description;
        return new SympholightCore.Workflow.Model.JobCodeRuntimeBlockProperty(owner, blockPropertyDescriptor, blockPropertyDescriptor.InitialValue);
    }

    public override SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor CreateConvertedDescriptor(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description)
    {
        // Starts from a copy of the original extra data types, or from an empty set when there are
        // none.
        HashSet<IBlockDataType> hashSet = ((description.DataTypes != null) ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>());
        // The BitArray type is dropped and the original descriptor's own type is added, so the
        // converted descriptor lists its former type as an extra type; the set holds each type
        // once.
        hashSet.Remove(Instance);
        hashSet.Add(description.Type);
        // The converted descriptor's initial value is a new one-bit BitArray, whose single bit is
        // false.
        return new SympholightCore.Workflow.Model.Descriptors.BitArrayBlockPropertyDescriptor(description.Identifier, description.DisplayName, new BitArray(1), description.Access, description.Description, description.Category, hashSet.ToArray());
    }
}

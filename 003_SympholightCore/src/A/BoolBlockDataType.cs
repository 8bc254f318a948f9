/*
 * Defines the block data type for bool values: it builds bool ports and properties, converts
 * strings to bool, and turns another property descriptor into a bool descriptor. Converting a
 * descriptor carries over its extra data types, its range attribute and its other attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A;

internal sealed class BoolBlockDataType : ValueTypeBlockDataType<bool>
{
    /// <summary>
    /// Private, so Instance is the only object created; the name comes from OPS.K and values are
    /// serialized with BoolSerializer.
    /// </summary>
    private BoolBlockDataType()
        : base(OPS.K(11288), isNumeric: false, BoolSerializer.Instance)
    {
    }

    public static BoolBlockDataType Instance = new BoolBlockDataType();

    public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
    {
        return new ValueDesignTimeDataPort((SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor)description, owner);
    }

    public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description)
    {
        // The cast throws InvalidCastException unless the descriptor is a
        // BlockPropertyDescriptor<bool, bool>.
        SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<bool, bool> value = (SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<bool, bool>)description;
        return new BoolDesignTimeBlockProperty(value, owner, value.InitialValue);
    }

    /// <summary>
    /// Only string sources are reported as convertible.
    /// </summary>
    protected override bool CheckCanConvert(Type type)
    {
        return type == typeof(string);
    }

    protected override bool DoConvert<T0>(T0 value)
    {
        // For a string, Convert.ToBoolean accepts "true" or "false" in any letter case, with
        // surrounding white space; other text, such as "1", throws FormatException.
        return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }

    public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes)
    {
        return new SympholightCore.Workflow.Engine.RuntimeDataPort<bool>(owner, (SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor)description, this, attributes);
    }

    public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description)
    {
        SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<bool, bool> blockPropertyDescriptor = (SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<bool, bool>)description;
        return new BooleanBlockProperty(owner, blockPropertyDescriptor, blockPropertyDescriptor.InitialValue);
    }

    public override SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor CreateConvertedDescriptor(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description)
    {
        HashSet<IBlockDataType> hashSet = ((description.DataTypes != null) ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>());
        // The bool type is removed and the original descriptor's type is added, so the result
        // lists its former type among its extra types, each type once.
        hashSet.Remove(Instance);
        hashSet.Add(description.Type);
        // The initial value starts as false and changes only when a range attribute is present.
        bool min = false;
        // Because false sorts below true, clamping false yields the converted Min: Min 1 with Max
        // 1 gives true, while Min 0 with Max 1 gives false.
        SympholightCore.Workflow.Model.BlockPropertyValueRangeAttribute blockPropertyValueRangeAttribute = (SympholightCore.Workflow.Model.BlockPropertyValueRangeAttribute)description.GetAttribute(SympholightCore.Workflow.Model.BlockPropertyValueRangeAttribute.AttributeID);
        if (blockPropertyValueRangeAttribute != null)
        {
            // The range bounds are converted to bool, so a numeric bound becomes false for zero
            // and true otherwise.
            min = Clamp(min, Convert.ToBoolean(blockPropertyValueRangeAttribute.Min, CultureInfo.InvariantCulture), Convert.ToBoolean(blockPropertyValueRangeAttribute.Max, CultureInfo.InvariantCulture));
        }
        SympholightCore.Workflow.Model.Descriptors.BoolBlockPropertyDescriptor boolBlockPropertyDescriptor = new SympholightCore.Workflow.Model.Descriptors.BoolBlockPropertyDescriptor(description.Identifier, description.DisplayName, min, description.Access, description.Description, description.Category, hashSet.ToArray());
        // Every attribute of the original descriptor, including the range attribute, is copied
        // onto the new descriptor.
        boolBlockPropertyDescriptor.SetAttributes(description.GetAttributes());
        return boolBlockPropertyDescriptor;
    }
}

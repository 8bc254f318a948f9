using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// The type of the values a port or property carries: its design-time and runtime value types,
    /// the conversions it accepts, and the ports and properties it makes.
    /// </summary>
    public interface IBlockDataType
    {
        bool IsNumericType { get; }
        string Name { get; }
        Type DesignTimeValueType { get; }
        Type RuntimeValueType { get; }
        BlockDataTypeCategory DataTypeCategory { get; }
        bool CanConvertDesignTime(Type from);
        bool CanConvertRuntime(Type from);
        object ConvertDesignTime<TOtherType>(TOtherType from);
        object ConvertRuntime<TOtherType>(TOtherType from);
        IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description);
        IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description);
        string GetTextValueFromPort(RuntimePort port);
        RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes);
        RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description);
        BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description);
        void ApplyValue(IDesignTimeBlockProperty designTimeProperty, RuntimeBlockProperty runtimeInstance, object runtimeValue);
    }

    /// <summary>
    /// A block data type with its design-time and runtime value types known.
    /// </summary>
    public interface IBlockDataType<TDesignTimeValueType, TRuntimeValueType> : IDesignTimeBlockDataType<TDesignTimeValueType>, IRuntimeBlockDataType<TRuntimeValueType>
    {
    }
}

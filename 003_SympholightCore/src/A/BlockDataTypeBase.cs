/*
 * Holds the name, value types and numeric flag that every block data type shares, and routes
 * conversion requests to hooks that subclasses fill in. ConvertDesignTime and ConvertRuntime pass
 * null through unchanged. They accept a value whose type matches exactly or that the matching
 * CanConvertFrom hook allows, and throw for anything else; the conversion itself is left to
 * ConvertFromDesignTime or ConvertFromRuntime. The remaining abstract members create design-time
 * and runtime ports and properties for the type.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A;

internal abstract class BlockDataTypeBase : IBlockDataType
{
    private readonly bool _isNumericType;

    private readonly string _name;

    private readonly Type _designTimeValueType;

    private readonly Type _runtimeValueType;

    public bool IsNumericType => _isNumericType;

    public string Name => _name;

    public Type DesignTimeValueType => _designTimeValueType;

    public Type RuntimeValueType => _runtimeValueType;

    /// <summary>
    /// The category is chosen by the concrete class, not by IsNumericType: only DoubleDataType and
    /// Int64BlockDataType count as Number, and any class not listed here falls back to Object.
    /// </summary>
    public BlockDataTypeCategory DataTypeCategory
    {
        get
        {
            if (this is SympholightCore.Content.Workflow.DoubleDataType || this is Int64BlockDataType)
            {
                return BlockDataTypeCategory.Number;
            }
            if (this is SympholightCore.Workflow.Model.DataTypes.StringBlockDataType)
            {
                return BlockDataTypeCategory.Text;
            }
            if (this is BoolBlockDataType)
            {
                return BlockDataTypeCategory.Bool;
            }
            return BlockDataTypeCategory.Object;
        }
    }

    protected BlockDataTypeBase(string name, Type dtValueType, Type rtValueType, bool isNumeric)
    {
        this._name = name;
        this._designTimeValueType = dtValueType;
        this._runtimeValueType = rtValueType;
        this._isNumericType = isNumeric;
    }

    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Types are compared for equality, so a subclass of DesignTimeValueType is decided by
    /// CanConvertFromDesignTime rather than by this first check.
    /// </summary>
    public bool CanConvertDesignTime(Type from)
    {
        if (DesignTimeValueType == from)
        {
            return true;
        }
        return CanConvertFromDesignTime(from);
    }

    public bool CanConvertRuntime(Type from)
    {
        if (RuntimeValueType == from)
        {
            return true;
        }
        return CanConvertFromRuntime(from);
    }

    /// <summary>
    /// A null input returns null without consulting the hooks. For a non-null value the check uses
    /// its runtime type, so a string passed as object is tested as string.
    /// </summary>
    public object ConvertDesignTime<TOtherType>(TOtherType from)
    {
        if (from != null)
        {
            if (!CanConvertDesignTime(from.GetType()))
            {
                // The message is formatted with the source type and the target
                // DesignTimeValueType.
                throw new InvalidOperationException(string.Format(OPS.K(11211), new object[2] { from.GetType(), DesignTimeValueType }));
            }
            return ConvertFromDesignTime(from);
        }
        return null;
    }

    public object ConvertRuntime<TOtherType>(TOtherType from)
    {
        if (from != null)
        {
            if (!CanConvertRuntime(from.GetType()))
            {
                throw new InvalidOperationException(string.Format(OPS.K(11211), new object[2] { from.GetType(), RuntimeValueType }));
            }
            return ConvertFromRuntime(from);
        }
        return null;
    }

    /// <summary>
    /// Called only after the type check has passed, and always with a non-null value.
    /// </summary>
    protected abstract object ConvertFromDesignTime<TValue>(TValue value);

    protected abstract object ConvertFromRuntime<TValue>(TValue value);

    protected abstract bool CanConvertFromDesignTime(Type type);

    protected abstract bool CanConvertFromRuntime(Type type);

    public abstract IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description);

    public abstract IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description);

    public abstract string GetTextValueFromPort(RuntimePort port);

    public abstract RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes);

    public abstract RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description);

    public abstract SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor CreateConvertedDescriptor(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor description);

    public abstract void ApplyValue(IDesignTimeBlockProperty designTimeProperty, RuntimeBlockProperty runtimeInstance, object runtimeValue);
}

/*
 * Base for data types whose design-time and runtime values have fixed types; it adds typed text
 * conversion and value application on top of BlockDataTypeBase. The sealed overrides cast the
 * untyped port or property to its typed form and pass it to the abstract typed members.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace A;

internal abstract class BlockDataType<TDesignTime, TRuntime> : BlockDataTypeBase, IBlockDataType<TDesignTime, TRuntime>
{
    protected BlockDataType(string name, bool isNumericType)
        : base(name, typeof(TDesignTime), typeof(TRuntime), isNumericType)
    {
    }

    public sealed override string GetTextValueFromPort(RuntimePort port)
    {
        // A null port yields null, while a port of a different RuntimeDataPort type makes the cast
        // throw InvalidCastException.
        RuntimeDataPort<TRuntime> runtimeDataPort = (RuntimeDataPort<TRuntime>)port;
        if (runtimeDataPort == null)
        {
            return null;
        }
        return GetTextValueForRuntime(runtimeDataPort.CurrentValue);
    }

    public abstract string GetTextValueForDesignTime(TDesignTime value);

    public abstract bool ParseTextValueForDesignTime(string textValue, TDesignTime fallbackValue, out TDesignTime value);

    public abstract string GetTextValueForRuntime(TRuntime value);

    public abstract bool ParseTextValueForRuntime(string textValue, TRuntime fallbackValue, out TRuntime value);

    public sealed override void ApplyValue(IDesignTimeBlockProperty designTimeProperty, RuntimeBlockProperty runtimeInstance, object runtimeValue)
    {
        // Passes the design-time property's current Value, so subclasses receive a TDesignTime
        // value rather than the property itself.
        ApplyValue(((IDesignTimeBlockProperty<TDesignTime>)designTimeProperty).Value, (RuntimeBlockProperty<TRuntime>)runtimeInstance, runtimeValue);
    }

    protected abstract void ApplyValue(TDesignTime designTimeValue, RuntimeBlockProperty<TRuntime> runtimeInstance, object runtimeValue);

    /// <summary>
    /// Example: Clamp(7, 0, 5) gives 5 and Clamp(-2, 0, 5) gives 0, while a value equal to a bound
    /// is kept.
    /// </summary>
    public static T0 Clamp<T0>(T0 value, T0 min, T0 max) where T0 : IComparable<T0>
    {
        if (value.CompareTo(min) < 0)
        {
            value = min;
        }
        else if (value.CompareTo(max) > 0)
        {
            value = max;
        }
        return value;
    }
}

using System;
using SympholightCore.Workflow.Engine;
using Torverex.Contracts.Internal;

namespace A;

/// <summary>
/// Data type whose design-time and runtime values have the same type; text goes through one
/// serializer, and conversions from other types are decided by CheckCanConvert and done by DoConvert.
/// </summary>
internal abstract class ValueTypeBlockDataType<T> : BlockDataType<T, T>
{
    private readonly IValueTypeSerializer<T> _serializer;

    protected ValueTypeBlockDataType(string name, bool isNumeric, IValueTypeSerializer<T> serializer)
        : base(name, isNumeric)
    {
        _serializer = serializer;
    }

    /// <summary>
    /// Tells whether a value of the type can be converted to T.
    /// </summary>
    protected abstract bool CheckCanConvert(Type type);

    /// <summary>
    /// Converts a value whose type CheckCanConvert accepted.
    /// </summary>
    protected abstract T DoConvert<T0>(T0 value);

    public override string GetTextValueForDesignTime(T value)
    {
        return _serializer.GetTextValue(value);
    }

    public override bool ParseTextValueForDesignTime(string textValue, T fallbackValue, out T value)
    {
        return _serializer.ParseTextValue(textValue, false, fallbackValue, out value);
    }

    public override string GetTextValueForRuntime(T value)
    {
        return _serializer.GetTextValue(value);
    }

    public override bool ParseTextValueForRuntime(string textValue, T fallbackValue, out T value)
    {
        return _serializer.ParseTextValue(textValue, false, fallbackValue, out value);
    }

    protected override bool CanConvertFromDesignTime(Type type)
    {
        return CheckCanConvert(type);
    }

    protected override bool CanConvertFromRuntime(Type type)
    {
        return CheckCanConvert(type);
    }

    protected override object ConvertFromDesignTime<TValue>(TValue value)
    {
        return DoConvert(value);
    }

    protected override object ConvertFromRuntime<TValue>(TValue value)
    {
        return DoConvert(value);
    }

    /// <summary>
    /// The design-time value goes to the runtime property unchanged; runtimeValue is the owner's
    /// security token.
    /// </summary>
    protected override void ApplyValue(T designTimeValue, RuntimeBlockProperty<T> runtimeInstance, object runtimeValue)
    {
        runtimeInstance.UpdatePropertyFromOwner(runtimeValue, designTimeValue);
    }
}

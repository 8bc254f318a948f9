using System;

namespace Torverex.Contracts.Workflow
{
    /// <summary>
    /// A running block that holds one value, which can be read and written in several forms.
    /// </summary>
    public interface IValueRuntimeBlock : IRuntimeBlock
    {
        string ValueType { get; }
        Type GetValueType();
        void SetValueAsObject(object value);
        void SetValueAsString(string value);
        void SetValueAsBool(bool value);
        void SetValueAsLong(long value);
        void SetValueAsDouble(double value);
        void SetValueAsDateTime(DateTime value);
        object GetValueAsObject();
        string GetValueAsString();
        bool GetValueAsBool();
        long GetValueAsLong();
        double GetValueAsDouble();
        DateTime GetValueAsDateTime();
    }
}

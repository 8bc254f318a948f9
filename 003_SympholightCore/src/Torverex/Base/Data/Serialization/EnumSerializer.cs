using System;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of enum values: the member name.
    /// </summary>
    public sealed class EnumSerializer<T> : IValueTypeSerializer<T> where T : struct, IConvertible
    {
        public static readonly EnumSerializer<T> Instance = new EnumSerializer<T>();

        private EnumSerializer()
        {
        }

        public string GetTextValue(T value)
        {
            return value.ToString();
        }

        public bool ParseTextValue(string textValue, bool requiresValue, T fallbackValue, out T value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (Enum.TryParse(textValue, out value) && Enum.IsDefined(typeof(T), value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of bool values, in the invariant culture.
    /// </summary>
    public sealed class BoolSerializer : IValueTypeSerializer<bool>
    {
        public static readonly BoolSerializer Instance = new BoolSerializer();

        private BoolSerializer()
        {
        }

        public string GetTextValue(bool value)
        {
            return value ? bool.TrueString : bool.FalseString;
        }

        public bool ParseTextValue(string textValue, bool requiresValue, bool fallbackValue, out bool value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (bool.TryParse(textValue.Trim(), out value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

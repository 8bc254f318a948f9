using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of string values, in the invariant culture.
    /// </summary>
    public sealed class StringSerializer : IValueTypeSerializer<string>
    {
        public static readonly StringSerializer Instance = new StringSerializer();

        private StringSerializer()
        {
        }

        public string GetTextValue(string value)
        {
            return value;
        }

        public bool ParseTextValue(string textValue, bool requiresValue, string fallbackValue, out string value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            value = textValue;
            return true;
        }
    }
}

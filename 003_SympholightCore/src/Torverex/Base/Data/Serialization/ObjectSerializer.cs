using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of object values, in the invariant culture.
    /// </summary>
    public sealed class ObjectSerializer : IValueTypeSerializer<object>
    {
        public static readonly ObjectSerializer Instance = new ObjectSerializer();

        private ObjectSerializer()
        {
        }

        public string GetTextValue(object value)
        {
            return value == null ? null : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, object fallbackValue, out object value)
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

using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of long values, in the invariant culture.
    /// </summary>
    public sealed class LongSerializer : IValueTypeSerializer<long>
    {
        public static readonly LongSerializer Instance = new LongSerializer();

        private LongSerializer()
        {
        }

        public string GetTextValue(long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, long fallbackValue, out long value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (long.TryParse(textValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

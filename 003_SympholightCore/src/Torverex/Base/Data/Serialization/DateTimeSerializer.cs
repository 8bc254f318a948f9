using System;
using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of date-time values, in the invariant round-trip format.
    /// </summary>
    public sealed class DateTimeSerializer : IValueTypeSerializer<DateTime>
    {
        public static readonly DateTimeSerializer Instance = new DateTimeSerializer();

        private DateTimeSerializer()
        {
        }

        public string GetTextValue(DateTime value)
        {
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, DateTime fallbackValue, out DateTime value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (DateTime.TryParse(textValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

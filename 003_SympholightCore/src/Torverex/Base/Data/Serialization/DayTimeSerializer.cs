using System;
using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of times of day ("HH:mm:ss"); a parsed time is placed on 1 January of year 1.
    /// </summary>
    public sealed class DayTimeSerializer : IValueTypeSerializer<DateTime>
    {
        public static readonly DayTimeSerializer Instance = new DayTimeSerializer();

        private DayTimeSerializer()
        {
        }

        public string GetTextValue(DateTime value)
        {
            return value.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, DateTime fallbackValue, out DateTime value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            DateTime parsed;
            if (DateTime.TryParse(textValue, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out parsed))
            {
                value = new DateTime(1, 1, 1).Add(parsed.TimeOfDay);
                return true;
            }
            value = fallbackValue;
            return false;
        }
    }
}

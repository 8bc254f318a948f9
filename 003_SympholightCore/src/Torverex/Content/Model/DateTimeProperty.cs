using System;
using System.Globalization;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of a point in time, stored in the round-trip format.
    /// </summary>
    public static class DateTimeProperty
    {
        public static readonly ValueTypePropertyType<DateTime> Type = new ValueTypePropertyType<DateTime>("DateTime",
            value => value.ToString("o", CultureInfo.InvariantCulture),
            (string text, out DateTime value) => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value));
    }
}

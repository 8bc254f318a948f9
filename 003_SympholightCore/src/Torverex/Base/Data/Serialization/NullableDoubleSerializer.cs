using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of nullable double values, in the invariant culture.
    /// </summary>
    public sealed class NullableDoubleSerializer : IValueTypeSerializer<double?>
    {
        public static readonly NullableDoubleSerializer Instance = new NullableDoubleSerializer();

        private NullableDoubleSerializer()
        {
        }

        public string GetTextValue(double? value)
        {
            return value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : null;
        }

        public bool ParseTextValue(string textValue, bool requiresValue, double? fallbackValue, out double? value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            double parsed;
            if (double.TryParse(textValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsed))
            {
                value = parsed;
                return true;
            }
            value = fallbackValue;
            return false;
        }
    }
}

using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of double values, in the invariant culture.
    /// </summary>
    public sealed class DoubleSerializer : IValueTypeSerializer<double>
    {
        public static readonly DoubleSerializer Instance = new DoubleSerializer();

        private DoubleSerializer()
        {
        }

        public string GetTextValue(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, double fallbackValue, out double value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (double.TryParse(textValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

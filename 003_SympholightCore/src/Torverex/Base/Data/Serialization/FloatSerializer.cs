using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of float values, in the invariant culture.
    /// </summary>
    public sealed class FloatSerializer : IValueTypeSerializer<float>
    {
        public static readonly FloatSerializer Instance = new FloatSerializer();

        private FloatSerializer()
        {
        }

        public string GetTextValue(float value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, float fallbackValue, out float value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (float.TryParse(textValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

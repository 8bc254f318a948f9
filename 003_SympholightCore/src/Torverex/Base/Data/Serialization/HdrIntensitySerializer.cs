using System.Globalization;
using Torverex.Contracts.Internal;
using Torverex.Scripting.Compatibility;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of intensities: "I;A" (brightness and factor) in the invariant culture, as
    /// <see cref="HdrIntensity.ToString"/> writes it.
    /// </summary>
    public sealed class HdrIntensitySerializer : IValueTypeSerializer<HdrIntensity>
    {
        public static readonly HdrIntensitySerializer Instance = new HdrIntensitySerializer();

        private HdrIntensitySerializer()
        {
        }

        public string GetTextValue(HdrIntensity value)
        {
            return value.ToString();
        }

        public bool ParseTextValue(string textValue, bool requiresValue, HdrIntensity fallbackValue, out HdrIntensity value)
        {
            value = fallbackValue;
            if (string.IsNullOrEmpty(textValue))
                return !requiresValue;

            var parts = textValue.Split(';');
            if (parts.Length != 2
                || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var brightness)
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var factor))
                return false;

            value = new HdrIntensity(brightness, factor);
            return true;
        }
    }
}

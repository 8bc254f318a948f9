using System.Globalization;
using Torverex.Contracts.Internal;
using Torverex.Scripting.Compatibility;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of colours: "R;G;B;A" in the invariant culture.
    /// </summary>
    public sealed class ProPhotoColorSerializer : IValueTypeSerializer<ProPhotoColor>
    {
        public static readonly ProPhotoColorSerializer Instance = new ProPhotoColorSerializer();

        private ProPhotoColorSerializer()
        {
        }

        public string GetTextValue(ProPhotoColor value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, ProPhotoColor fallbackValue, out ProPhotoColor value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            if (ProPhotoColor.TryParse(textValue, CultureInfo.InvariantCulture, out value))
                return true;
            value = fallbackValue;
            return false;
        }
    }
}

using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of a string/description pair: its id. A pair read back has the id as its name
    /// too, until the owner sets the name it shows.
    /// </summary>
    public sealed class StringDescriptionPairSerializer : IValueTypeSerializer<StringDescriptionPair>
    {
        public static readonly StringDescriptionPairSerializer Instance = new StringDescriptionPairSerializer();

        private StringDescriptionPairSerializer()
        {
        }

        public string GetTextValue(StringDescriptionPair value)
        {
            return value?.Id;
        }

        public bool ParseTextValue(string textValue, bool requiresValue, StringDescriptionPair fallbackValue, out StringDescriptionPair value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            value = new StringDescriptionPair(textValue, textValue);
            return true;
        }
    }
}

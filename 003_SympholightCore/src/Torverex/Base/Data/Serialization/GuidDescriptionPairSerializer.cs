using System;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of a guid/description pair: its id. A pair read back has the id's text as its name
    /// too, until the owner sets the name it shows.
    /// </summary>
    public sealed class GuidDescriptionPairSerializer : IValueTypeSerializer<GuidDescriptionPair>
    {
        public static readonly GuidDescriptionPairSerializer Instance = new GuidDescriptionPairSerializer();

        private GuidDescriptionPairSerializer()
        {
        }

        public string GetTextValue(GuidDescriptionPair value)
        {
            return value?.Id.ToString();
        }

        public bool ParseTextValue(string textValue, bool requiresValue, GuidDescriptionPair fallbackValue, out GuidDescriptionPair value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            Guid id;
            if (Guid.TryParse(textValue.Trim(), out id))
            {
                value = new GuidDescriptionPair(id, textValue);
                return true;
            }
            value = fallbackValue;
            return false;
        }
    }
}

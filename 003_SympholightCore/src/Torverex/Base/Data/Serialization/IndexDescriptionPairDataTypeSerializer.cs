using System.Globalization;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of an index/description pair: its index, in the invariant culture. A pair read back
    /// has the index's text as its name too, until the owner sets the name it shows.
    /// </summary>
    public sealed class IndexDescriptionPairDataTypeSerializer : IValueTypeSerializer<IndexDescriptionPair>
    {
        public static readonly IndexDescriptionPairDataTypeSerializer Instance = new IndexDescriptionPairDataTypeSerializer();

        private IndexDescriptionPairDataTypeSerializer()
        {
        }

        public string GetTextValue(IndexDescriptionPair value)
        {
            return value?.Index.ToString(CultureInfo.InvariantCulture);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, IndexDescriptionPair fallbackValue, out IndexDescriptionPair value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            int index;
            if (int.TryParse(textValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                value = new IndexDescriptionPair(index, textValue);
                return true;
            }
            value = fallbackValue;
            return false;
        }
    }
}

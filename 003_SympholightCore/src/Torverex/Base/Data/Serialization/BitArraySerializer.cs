using System.Collections;
using System.Text;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of bit arrays: one character per bit, '1' or '0', first bit first.
    /// </summary>
    public sealed class BitArraySerializer : IValueTypeSerializer<BitArray>
    {
        public static readonly BitArraySerializer Instance = new BitArraySerializer();

        private BitArraySerializer()
        {
        }

        public string GetTextValue(BitArray value)
        {
            if (value == null)
                return string.Empty;

            var text = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
                text.Append(value[i] ? '1' : '0');
            return text.ToString();
        }

        public bool ParseTextValue(string textValue, bool requiresValue, BitArray fallbackValue, out BitArray value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }

            var bits = new BitArray(textValue.Length);
            for (var i = 0; i < textValue.Length; i++)
            {
                if (textValue[i] != '0' && textValue[i] != '1')
                {
                    value = fallbackValue;
                    return false;
                }

                bits[i] = textValue[i] == '1';
            }

            value = bits;
            return true;
        }
    }
}

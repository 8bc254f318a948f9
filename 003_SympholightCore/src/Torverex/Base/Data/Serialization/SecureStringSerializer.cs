using System.Security;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of protected text values: the text itself (blocks that save a password encrypt it
    /// in place of this text).
    /// </summary>
    public sealed class SecureStringSerializer : IValueTypeSerializer<SecureString>
    {
        public static readonly SecureStringSerializer Instance = new SecureStringSerializer();

        private SecureStringSerializer()
        {
        }

        public string GetTextValue(SecureString value)
        {
            return Security.ConvertToUnsecureString(value);
        }

        public bool ParseTextValue(string textValue, bool requiresValue, SecureString fallbackValue, out SecureString value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            value = Security.ConvertToSecureString(textValue);
            return true;
        }
    }
}

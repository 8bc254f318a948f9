using System;
using System.Text;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// Reads Base64 text.
    /// </summary>
    public static class Base64
    {
        public static byte[] Decode(string base64Text)
        {
            return Convert.FromBase64String(base64Text);
        }

        /// <summary>
        /// Decodes Base64 text holding text in <paramref name="encoding"/>.
        /// </summary>
        public static string Decode(string base64Text, Encoding encoding)
        {
            return encoding.GetString(Decode(base64Text));
        }
    }
}

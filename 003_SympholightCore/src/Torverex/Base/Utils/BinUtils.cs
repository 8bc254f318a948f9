using System;
using System.Globalization;
using System.Text;
using Torverex.Contracts.Internal.Data;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// Turns the text a block sends into bytes in the block's encoding, and finds a byte sequence
    /// (a delimiter) in received data.
    /// </summary>
    public static class BinUtils
    {
        /// <summary>
        /// Hex text is read as pairs of hex digits; "0x" prefixes, spaces and dashes between them
        /// are allowed, so "0x1A0x2B", "1A 2B" and "1A-2B" all give {0x1A, 0x2B}. Returns null when
        /// hex text holds anything else or an odd number of digits.
        /// </summary>
        public static byte[] StringToBin(string text, StringEncoding encoding)
        {
            if (text == null)
            {
                return null;
            }

            switch (encoding)
            {
                case StringEncoding.Ansi:
                    return Encoding.Default.GetBytes(text);
                case StringEncoding.Ascii:
                    return Encoding.ASCII.GetBytes(text);
                case StringEncoding.Utf8:
                    return Encoding.UTF8.GetBytes(text);
                case StringEncoding.Hex:
                    var digits = text.Replace("0x", string.Empty).Replace("0X", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);
                    if (digits.Length % 2 != 0)
                    {
                        return null;
                    }

                    var bytes = new byte[digits.Length / 2];
                    for (var i = 0; i < bytes.Length; i++)
                    {
                        if (!byte.TryParse(digits.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                        {
                            return null;
                        }
                    }

                    return bytes;
                default:
                    throw new ArgumentOutOfRangeException(nameof(encoding));
            }
        }

        /// <summary>
        /// The index of the first occurrence of pattern in data at or after start; -1, with
        /// notFound set, when there is none or the pattern is empty.
        /// </summary>
        public static int IndexOf(byte[] data, byte[] pattern, out bool notFound, int start)
        {
            notFound = true;
            if (data == null || pattern == null || pattern.Length == 0 || start < 0)
            {
                return -1;
            }

            for (var i = start; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }

                if (j == pattern.Length)
                {
                    notFound = false;
                    return i;
                }
            }

            return -1;
        }
    }
}

/*
 * Keeps a growable list of text buffers addressed by index: callers add an empty buffer, append
 * text to it, then either take the whole content or split off pieces of a given length. Splitting
 * returns every piece, including the trailing remainder, and also leaves that remainder in the
 * buffer for later appends. A static helper turns raw bytes into text using a chosen
 * StringEncoding. Only DoesBufferExist checks the index; the other methods throw through the list
 * indexer when it is out of range.
 */
namespace A
{
    using System;
    using System.Collections.Generic;

    using Torverex.Base.Data;
    using Torverex.Contracts.Internal.Data;
using System.Text;

internal class TextBufferList
    {
        /// <summary>
        /// Contains one string buffer per index.
        /// </summary>
        private readonly List<string> strings = new List<string>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TextBufferList()
        {
        }

        internal static string HexStringToString(byte[] data, StringEncoding encoding)
        {
            string str;
            switch (encoding)
            {
                case StringEncoding.Ansi:
                    // Encoding.Default depends on the platform and system settings.
                    str = Encoding.Default.GetString(data);
                    break;

                case StringEncoding.Ascii:
                    str = Encoding.ASCII.GetString(data);
                    break;

                case StringEncoding.Utf8:
                    str = Encoding.UTF8.GetString(data);
                    break;

                case StringEncoding.Hex:
                    // Each byte becomes two uppercase hex digits prefixed with "0x", with no
                    // separator: bytes 0x0A and 0xFF give "0x0A0xFF", and an empty array gives an
                    // empty string.
                    str = (data.Length == 0 ? string.Empty : "0x") + BitConverter.ToString(data).Replace("-", "0x");
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            return str;
        }

        internal void AddBuffer()
        {
            strings.Add(string.Empty);
        }

        internal void AppendToBufferAt(int n, string append)
        {
            strings[n] += append;
        }

        internal bool DoesBufferExist(int n)
        {
            return n < strings.Count && n >= 0;
        }

        /// <summary>
        /// Returns null and leaves the buffer unchanged when it is empty, when splitInterval is not
        /// positive, or when no delimiter is found and the text is shorter than splitInterval.
        /// </summary>
        internal string[] SplitBufferAtStringEveryUIntCharacter(int n, string stringToSplitAfter, int splitInterval)
        {
            if (string.IsNullOrEmpty(strings[n]))
            {
                return null;
            }
            if (splitInterval <= 0)
            {
                return null;
            }
            // The delimiter is dropped and each piece is cut into chunks of at most splitInterval;
            // the last chunk is both returned and kept as the buffer. Example: "abcdef|xy" with
            // "|" and 4 gives "abcd","ef","xy" and leaves "xy". A buffer that ends in the
            // delimiter ends with an empty chunk and is left empty.
            if (!string.IsNullOrEmpty(stringToSplitAfter) && strings[n].Contains(stringToSplitAfter))
            {
                List<string> strs = new List<string>();
                foreach (string str in strings[n].Split(new string[] { stringToSplitAfter }, StringSplitOptions.None))
                {
                    SplitEvery(splitInterval, str, strs);
                }
                strings[n] = strs[strs.Count - 1];
                return strs.ToArray();
            }
            // Here chunks are exactly splitInterval long, and the shorter remainder, possibly
            // empty, is appended and kept: "abcdefghij" with 4 gives "abcd","efgh","ij" and leaves
            // "ij".
            if (strings[n].Length >= splitInterval)
            {
                List<string> strs = new List<string>();
                while (strings[n].Length >= splitInterval)
                {
                    string str2 = strings[n].Substring(0, splitInterval);
                    strings[n] = strings[n].Substring(str2.Length, strings[n].Length - str2.Length);
                    strs.Add(str2);
                }
                strs.Add(strings[n]);
                return strs.ToArray();
            }
            return null;
        }

        public bool HasContentAt(int n)
        {
            return strings[n].Length > 0;
        }

        internal string TakeBufferAt(int n)
        {
            string str = strings[n];
            // The buffer is cleared but its slot is kept, so the indexes of other buffers do not
            // shift.
            strings[n] = string.Empty;
            return str;
        }

        private static void SplitEvery(int interval, string text, List<string> result)
        {
            // Uses > rather than >=, so a piece exactly interval long stays whole instead of
            // adding an empty chunk.
            while (text.Length > interval)
            {
                string str = text.Substring(0, interval);
                text = text.Substring(interval, text.Length - interval);
                result.Add(str);
            }
            result.Add(text);
        }
    }
}

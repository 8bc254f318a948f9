/*
 * Keeps a list of text buffers addressed by index, into which callers append decoded text and from
 * which they take or split it. DecodeBytes turns raw bytes into text in one of four encodings.
 * AddBuffer creates a slot, Append grows it, and Split cuts it into pieces of at most maxLength
 * characters, at a delimiter or at the length limit, leaving a remainder in the slot. Only
 * HasBuffer checks the index range, so the other index-taking members throw for an index outside
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using A;
using Torverex.Contracts.Internal.Data;

namespace SympholightCore.Workflow.Model
{
    internal class RawDataBuffer
    {
        #region Fields

        private readonly List<string> _buffers = new List<string>();

        #endregion

        #region Constructors/Destructors

        public RawDataBuffer()
        {
        }

        #endregion

        #region Methods (Internal)

        internal static string DecodeBytes(byte[] data, StringEncoding encoding)
        {
            string text;
            // Hex output comes from BitConverter.ToString, with one separator string replaced and
            // a prefix added only for non-empty data; an enum value outside the four cases throws.
            switch (encoding)
            {
                case StringEncoding.Ansi:
                    text = Encoding.Default.GetString(data);
                    break;
                case StringEncoding.Ascii:
                    text = Encoding.ASCII.GetString(data);
                    break;
                case StringEncoding.Utf8:
                    text = Encoding.UTF8.GetString(data);
                    break;
                case StringEncoding.Hex:
                    text = (data.Length != 0 ? OPS.K(116944) : string.Empty)
                           + BitConverter.ToString(data).Replace(OPS.K(1581), OPS.K(116949));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return text;
        }

        internal void AddBuffer()
        {
            _buffers.Add(string.Empty);
        }

        internal void Append(int index, string text)
        {
            _buffers[index] += text;
        }

        internal bool HasBuffer(int index)
        {
            return index < _buffers.Count && index >= 0;
        }

        internal string[] Split(int index, string delimiter, int maxLength)
        {
            // Null means there is nothing to hand out: the slot is empty, the limit is not
            // positive, or no delimiter is present and the text is shorter than maxLength.
            if (string.IsNullOrEmpty(_buffers[index]))
                return null;

            if (maxLength <= 0)
                return null;

            if (!string.IsNullOrEmpty(delimiter) && _buffers[index].Contains(delimiter))
            {
                var chunks = new List<string>();
                // Example: "ab;cdefg" with ";" and limit 3 gives parts "ab" and "cdefg", then
                // chunks "ab", "cde" and "fg". "fg" stays in the slot and is also the last array
                // item.
                var parts = _buffers[index].Split(new[] { delimiter }, StringSplitOptions.None);
                foreach (var part in parts)
                {
                    AddChunks(maxLength, part, chunks);
                }
                _buffers[index] = chunks[chunks.Count - 1];
                return chunks.ToArray();
            }

            if (_buffers[index].Length >= maxLength)
            {
                var chunks = new List<string>();
                // Example: "abcdefg" with limit 3 returns "abc", "def", "g" and keeps "g" in the
                // slot. "abcdef" ends with an empty last item and leaves the slot empty.
                while (_buffers[index].Length >= maxLength)
                {
                    var chunk = _buffers[index].Substring(0, maxLength);
                    _buffers[index] = _buffers[index].Substring(chunk.Length, _buffers[index].Length - chunk.Length);
                    chunks.Add(chunk);
                }
                chunks.Add(_buffers[index]);
                return chunks.ToArray();
            }

            return null;
        }

        #endregion

        #region Methods (Public)

        public bool HasContent(int index)
        {
            return _buffers[index].Length > 0;
        }

        #endregion

        #region Methods (Internal)

        internal string TakeBuffer(int index)
        {
            var text = _buffers[index];
            _buffers[index] = string.Empty;
            return text;
        }

        #endregion

        #region Methods (Private)

        private static void AddChunks(int maxLength, string text, List<string> chunks)
        {
            // The test is strictly greater, so a part of exactly maxLength stays a single chunk.
            while (text.Length > maxLength)
            {
                var chunk = text.Substring(0, maxLength);
                text = text.Substring(maxLength, text.Length - maxLength);
                chunks.Add(chunk);
            }
            chunks.Add(text);
        }

        #endregion
    }
}

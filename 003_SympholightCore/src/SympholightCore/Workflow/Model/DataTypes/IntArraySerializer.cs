/*
 * Turns int arrays into text and back, either as one string of elements joined by a separator or
 * as a list with one string per element. The single-string form keeps null and empty apart, as
 * null text and empty text, but the list form turns both into an empty list. Parsing stops at the
 * first element that int.TryParse rejects and then returns false with a null array.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal;
namespace SympholightCore.Workflow.Model.DataTypes
{
    public sealed class IntArraySerializer : IArrayValueTypeSerializer<int[]>, IValueTypeSerializer<int[]>
    {
        private IntArraySerializer()
        {
        }

        public static readonly IntArraySerializer Instance = new IntArraySerializer();
        public string GetTextValue(int[] value)
        {
            // A null array gives null text, and an empty array gives empty text.
            string text = null;
            if (value != null) {
                var length = value.Length;
                if (length != 0) {
                    text = value[0].ToString();
                    for (int index = 1; index < length; index++) {
                        // For {3, 4}, text goes from "3" to "3", the separator, then "4"; the
                        // separator comes from OPS.K.
                        text = text + global::A.OPS.K(11878) + value[index].ToString();
                    }
                } else {
                    text = string.Empty;
                }
            }
            return text;
        }

        public bool ParseTextValue(string textValue, bool requiresValue, int[] fallbackValue, out int[] value)
        {
            if (textValue == null) {
                value = null;
                return true;
            }

            if (textValue.Length == 0) {
                value = new int[0];
                return true;
            }

            // Splitting on ';' means an empty piece, as in "1;;2", fails int.TryParse and the
            // whole call returns false. Numbers are read with the current culture.
            var parts = textValue.Split(new char[] { ';' });
            int[] parsed = new int[parts.Length];
            bool status = true;
            // The loop condition ends at the first failure; for "4;x;6", parsing stops at "x" and
            // the 6 is never read.
            for (int index = 0; status && (index < parts.Length); index++) {
                status = int.TryParse(parts[index], out parsed[index]);
            }

            // On failure the partly filled array is dropped and value is null.
            value = status ? parsed : null;
            return status;
        }

        public IList<string> GetTextValues(int[] values)
        {
            var source = values;
            if (source == null) {
                // A null array gives an empty list, not null, so it comes back from
                // ParseTextValues as an empty array.
                return new List<string>();
            }

            var texts = new List<string>(source.Length);
            if (source.Length != 0) {
                for (int index = 0; index < source.Length; index++) {
                    texts.Add(source[index].ToString());
                }
            }

            return texts;
        }

        public bool ParseTextValues(IReadOnlyList<string> textValues, bool requiresValue, int[] fallbackValue, out int[] value)
        {
            if (textValues == null) {
                value = null;
                return true;
            }

            var count = textValues.Count;
            if (count == 0) {
                value = new int[0];
                return true;
            }

            int[] parsed = new int[count];
            bool status = true;
            for (int index = 0; status && (index < count); index++) {
                // status is always true on entry here, so &= acts as a plain assignment, and the
                // break ends the loop at the first unreadable string.
                status &= int.TryParse(textValues[index], out parsed[index]);
                if (!status) {
                    break;
                }
            }

            // A failed parse discards the partial results and returns null with false.
            value = status ? parsed : null;
            return status;
        }
    } // class
} // ns

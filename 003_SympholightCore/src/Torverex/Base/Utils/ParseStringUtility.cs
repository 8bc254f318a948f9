namespace Torverex.Base.Utils
{
    /// <summary>
    /// Parsing of numbers the program writes itself (bus names holding universe numbers), without
    /// the culture and style handling of int.TryParse.
    /// </summary>
    public static class ParseStringUtility
    {
        /// <summary>
        /// Reads a decimal integer: an optional leading '-' followed by one or more digits and
        /// nothing else. False (and 0) for anything else, including null, an empty string and
        /// values outside the int range.
        /// </summary>
        public static bool ParseIntFast(string text, out int value)
        {
            value = 0;
            if (string.IsNullOrEmpty(text))
                return false;

            var negative = text[0] == '-';
            var start = negative ? 1 : 0;
            if (start == text.Length)
                return false;

            long result = 0;
            for (var i = start; i < text.Length; i++)
            {
                var digit = text[i] - '0';
                if (digit < 0 || digit > 9)
                    return false;
                result = result * 10 + digit;
                if (result > (long)int.MaxValue + 1)
                    return false;
            }

            if (negative)
                result = -result;
            if (result < int.MinValue || result > int.MaxValue)
                return false;

            value = (int)result;
            return true;
        }
    }
}

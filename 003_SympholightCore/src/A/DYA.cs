using System.Globalization;

namespace A
{
    /// <summary>
    /// A two-colour gradient of the theme style sheet: from the start colour <see cref="boh"/> to
    /// the end colour <see cref="K"/>, top to bottom.
    /// </summary>
    internal sealed class DYA
    {
        /// <summary>The start colour (CSS colour value).</summary>
        public string boh;

        /// <summary>The end colour (CSS colour value).</summary>
        public string K;

        /// <summary>
        /// The gradient as a CSS background image value; an end colour that is missing repeats the
        /// start colour.
        /// </summary>
        public string P()
        {
            string end = string.IsNullOrEmpty(K) ? boh : K;
            return string.Format(CultureInfo.InvariantCulture, "linear-gradient(to bottom, {0}, {1})", boh, end);
        }
    }
}

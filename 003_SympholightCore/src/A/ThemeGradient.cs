using System.Globalization;

namespace A
{
    /// <summary>
    /// A two-colour gradient of the theme style sheet: from the start colour <see cref="StartColor"/> to
    /// the end colour <see cref="EndColor"/>, top to bottom.
    /// </summary>
    internal sealed class ThemeGradient
    {
        /// <summary>The start colour (CSS colour value).</summary>
        public string StartColor;

        /// <summary>The end colour (CSS colour value).</summary>
        public string EndColor;

        /// <summary>
        /// The gradient as a CSS background image value; an end colour that is missing repeats the
        /// start colour.
        /// </summary>
        public string ToCssValue()
        {
            string end = string.IsNullOrEmpty(EndColor) ? StartColor : EndColor;
            return string.Format(CultureInfo.InvariantCulture, "linear-gradient(to bottom, {0}, {1})", StartColor, end);
        }
    }
}

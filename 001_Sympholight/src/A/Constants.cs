namespace A
{
    /// <summary>
    /// Names and defaults shared by the time-scaled timeline controls: the routed event and
    /// dependency property names (each the name of the member it registers) and their defaults.
    /// </summary>
    internal static class Constants
    {
        internal const string StartManipulation = "StartManipulation";

        internal const string EndManipulation = "EndManipulation";

        internal const string RollBackManipulation = "RollBackManipulation";

        internal const string TimeUnitsPerPixel = "TimeUnitsPerPixel";

        internal const string Length = "Length";

        /// <summary>
        /// One time unit per pixel until the timeline sets its own scale.
        /// </summary>
        internal const double DefaultPixelSize = 1.0;

        /// <summary>
        /// How many pixels off a mouse position may be and still hit (4, as the timeline items
        /// describe it).
        /// </summary>
        internal const long MousePrecision = 4;

        internal const int _0 = 0;
    }
}

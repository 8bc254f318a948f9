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
        internal const int _1 = 1;
        internal const int _MINUS_1 = -1;
        internal const string WholeHeaderPart = "PART_WholeHeader";
        internal const string HeaderPart = "PART_HeaderContainer";
        internal const string TimeTrackPart = "PART_TimeTrack";
        internal const string ScrollBarVisibilityChanged = "ScrollBarVisibilityChanged";
        internal const double IndentationWidth = 16.0;
        internal const double DefaultTrackHeight = 30.0;
        internal const int Compatibility_RemovingSubLayers = 0;
        internal const double MinimumExtent = 1.0;
        internal const double StepsInView = 10.0;
        internal const double ComfortZone = 50.0;
    }
}

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// One row of the astronomic condition dialog's table: for one date the times of the morning
    /// twilight's begin, sunrise, noon, sunset, the evening twilight's end and the day's length,
    /// as the sunrise calculator gives them (hours:minutes).
    /// </summary>
    public sealed class SunriseTimer
    {
        public SunriseTimer(string date, string twilightBegin, string sunrise, string noon, string sunset, string twilightEnd, string dayLength)
        {
            Date = date;
            TwilightBegin = twilightBegin;
            Sunrise = sunrise;
            Noon = noon;
            Sunset = sunset;
            TwilightEnd = twilightEnd;
            DayLength = dayLength;
        }

        public string Date { get; }

        public string TwilightBegin { get; }

        public string Sunrise { get; }

        public string Noon { get; }

        public string Sunset { get; }

        public string TwilightEnd { get; }

        public string DayLength { get; }
    }
}

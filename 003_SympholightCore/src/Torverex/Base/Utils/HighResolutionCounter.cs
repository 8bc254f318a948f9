namespace Torverex.Base.Utils
{
    /// <summary>
    /// Monotonic time of the process in microseconds, as the core's callers name it; it reads the
    /// one clock of <see cref="Torverex.Fundamentals.HighResolutionCounter"/>.
    /// </summary>
    public static class HighResolutionCounter
    {
        public static long Microseconds => Torverex.Fundamentals.HighResolutionCounter.Microseconds;

        public static long MicrosValue => Microseconds;

        public static long ClockMicroseconds => Microseconds;

        public static long AddMilliSecondsToMicros(long micros, long milliSeconds)
        {
            return micros + milliSeconds * 1000L;
        }

        public static long AddMinutesToMicros(long micros, long minutes)
        {
            return micros + minutes * 60L * 1000000L;
        }

        public static long MicrosToMilliSeconds(long micros)
        {
            return micros / 1000L;
        }
    }
}

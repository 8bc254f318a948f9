using System;

namespace A
{
    internal static class Util
    {
        /// <summary>
        /// A time span of <paramref name="milliseconds"/> written in <paramref name="format"/>
        /// (e.g. "hh:mm:ss.fff").
        /// </summary>
        public static string GetTimeStampString(long milliseconds, string format)
        {
            return TimeSpan.FromMilliseconds(milliseconds).ToString(format.Replace(":", "\\:").Replace(".", "\\."));
        }
    }
}

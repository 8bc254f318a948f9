/*
 * Process-wide defaults for astronomic timing: event and twilight, location name, country,
 * latitude and longitude as degrees, minutes and separate sign, offsets and time-zone names. The
 * fields are mutable public statics with no initializers, so they start as null, 0 or the zero
 * enum member until set.
 */
using Torverex.Contracts.Internal.Astronomy;

namespace SympholightCore.AppConfiguration
{
    public static class AstronomicDefaults
    {
        public static AstronomicEvent AstronomicEvent;
        public static Twilight Twilight;

        public static string LocationName;
        public static string LocationCountry;
        public static long LatitudeDegrees;
        public static long LatitudeMinutes;
        public static LatitudeSign LatitudeSign;
        public static long LongitudeDegrees;
        public static long LongitudeMinutes;
        public static LongitudeSign LongitudeSign;
        public static long TimeOffset;
        public static long LatestStartOffset;

        public static string TimeZoneStandardName;
        public static string TimeZoneDisplayName;
        public static string TimeZoneDayLightName;
    }
}

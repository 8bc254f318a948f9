using SympholightCore.AppConfiguration.Locations;
using Torverex.Contracts.Internal.Astronomy;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// A location of the program's location library as the astronomic condition dialog lists it:
    /// name, country, position and time zone of the <see cref="Location"/> it shows.
    /// </summary>
    public sealed class LocationViewModel
    {
        public LocationViewModel(Location location)
        {
            Location = location;
        }

        public Location Location { get; }

        public string Name => Location.Name;

        public string Country => Location.Country;

        public uint LatitudeDegrees => Location.LatitudeDegrees;

        public uint LatitudeMinutes => Location.LatitudeMinutes;

        public LatitudeSign LocationLatitudeSign => Location.LocationLatitudeSign;

        public uint LongitudeDegrees => Location.LongitudeDegrees;

        public uint LongitudeMinutes => Location.LongitudeMinutes;

        public LongitudeSign LocationLongitudeSign => Location.LocationLongitudeSign;

        public string TimeZoneStandardName => Location.TimeZoneStandardName;

        public string TimeZoneDisplayName => Location.TimeZoneDisplayName;

        public string TimeZoneDaylightName => Location.TimeZoneDaylightName;

        public override string ToString()
        {
            return Name;
        }
    }
}

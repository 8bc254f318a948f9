namespace SympholightCore.AppConfiguration.Locations;

using Torverex.Contracts.Internal.Astronomy;

/// <summary>
/// A place on earth with its time zone, as astronomic triggers use it. Locations are compared by
/// reference.
/// </summary>
public sealed class Location
{
    public Location(string name, string country, uint latitudeDegrees, uint latitudeMinutes, LatitudeSign locationLatitudeSign, uint longitudeDegrees, uint longitudeMinutes, LongitudeSign locationLongitudeSign, string timeZoneStandardName, string timeZoneDisplayName, string timeZoneDaylightName)
    {
        this.Name = name;
        this.Country = country;
        this.LatitudeDegrees = latitudeDegrees;
        this.LatitudeMinutes = latitudeMinutes;
        this.LocationLatitudeSign = locationLatitudeSign;
        this.LongitudeDegrees = longitudeDegrees;
        this.LongitudeMinutes = longitudeMinutes;
        this.LocationLongitudeSign = locationLongitudeSign;
        this.TimeZoneStandardName = timeZoneStandardName;
        this.TimeZoneDisplayName = timeZoneDisplayName;
        this.TimeZoneDaylightName = timeZoneDaylightName;
    }

    public string Name { get; }

    public string Country { get; }

    public uint LatitudeDegrees { get; }

    public uint LatitudeMinutes { get; }

    public LatitudeSign LocationLatitudeSign { get; }

    public uint LongitudeDegrees { get; }

    public uint LongitudeMinutes { get; }

    public LongitudeSign LocationLongitudeSign { get; }

    public string TimeZoneStandardName { get; }

    public string TimeZoneDisplayName { get; }

    public string TimeZoneDaylightName { get; }
}

namespace Torverex.Contracts.Internal.Astronomy
{
    /// <summary>
    /// The events of the sun's day that an astronomic trigger fires on.
    /// </summary>
    public enum AstronomicEvent
    {
        Sunrise,
        Sunset,
        Noon,
        Dawn,
        Dusk,
        DayStart,
        DayEnd
    }
}

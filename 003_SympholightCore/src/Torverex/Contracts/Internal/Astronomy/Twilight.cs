namespace Torverex.Contracts.Internal.Astronomy
{
    /// <summary>
    /// The depth of the sun below the horizon that counts as dawn or dusk. The longer names are
    /// the same values.
    /// </summary>
    public enum Twilight
    {
        Civil,
        Nautical,
        Astronomical,
        CivilTwilight = Civil,
        NauticalTwilight = Nautical,
        AstronomicalTwilight = Astronomical
    }
}

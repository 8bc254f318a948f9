namespace Torverex.Contracts.Internal.Astronomy
{
    public enum LongitudeSign
    {
        East,
        West
    }
}

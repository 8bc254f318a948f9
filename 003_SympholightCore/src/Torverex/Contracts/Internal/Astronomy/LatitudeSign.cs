namespace Torverex.Contracts.Internal.Astronomy
{
    public enum LatitudeSign
    {
        North,
        South
    }
}

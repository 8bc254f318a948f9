namespace Torverex.Contracts.Devices
{
    /// <summary>
    /// A sensor of a controller; clients receive it as it is.
    /// </summary>
    public interface ISensorInfo
    {
    }
}

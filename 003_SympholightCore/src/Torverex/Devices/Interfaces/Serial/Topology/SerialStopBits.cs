namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The number of stop bits of a serial port.
    /// </summary>
    public enum SerialStopBits
    {
        One,
        OnePointFive,
        Two
    }
}

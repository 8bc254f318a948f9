namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The parity check of a serial port.
    /// </summary>
    public enum SerialParity
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}

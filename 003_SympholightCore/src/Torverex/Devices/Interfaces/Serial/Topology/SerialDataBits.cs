namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The number of data bits per character of a serial port (the value of each member).
    /// </summary>
    public enum SerialDataBits
    {
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8
    }
}

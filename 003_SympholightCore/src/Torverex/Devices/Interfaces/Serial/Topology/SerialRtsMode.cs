namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// How a serial port drives its RTS line: off, on, as hardware handshake, or on only while sending.
    /// </summary>
    public enum SerialRtsMode
    {
        Disabled,
        Enabled,
        Handshake,
        Toggle
    }
}

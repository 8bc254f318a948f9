namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The speed of a serial port, in baud (the value of each member).
    /// </summary>
    public enum SerialBaudrate
    {
        Baud300 = 300,
        Baud600 = 600,
        Baud1200 = 1200,
        Baud2400 = 2400,
        Baud4800 = 4800,
        Baud9600 = 9600,
        Baud14400 = 14400,
        Baud19200 = 19200,
        Baud38400 = 38400,
        Baud57600 = 57600,
        Baud115200 = 115200
    }
}

using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The settings of a serial port interface: whether it is used, the port, and the line
    /// settings. The defaults are those of a serial port that is not set up (9600 baud, 8 data
    /// bits, no parity, one stop bit, no time-out).
    /// </summary>
    public static class SerialBusInterfaceAttributes
    {
        public static readonly AttributeDescriptor<bool> AttributeActive = new AttributeDescriptor<bool>("Active", false);

        public static readonly AttributeDescriptor<string> AttributePort = new AttributeDescriptor<string>("Port", string.Empty);

        public static readonly AttributeDescriptor<SerialBaudrate> AttributeBaudrate = new AttributeDescriptor<SerialBaudrate>("Baudrate", SerialBaudrate.Baud9600);

        public static readonly AttributeDescriptor<SerialDataBits> AttributeDatabits = new AttributeDescriptor<SerialDataBits>("Databits", SerialDataBits.Eight);

        public static readonly AttributeDescriptor<SerialParity> AttributeParity = new AttributeDescriptor<SerialParity>("Parity", SerialParity.None);

        public static readonly AttributeDescriptor<SerialStopBits> AttributeStopbits = new AttributeDescriptor<SerialStopBits>("Stopbits", SerialStopBits.One);

        /// <summary>
        /// Time-outs in milliseconds; -1 waits without limit.
        /// </summary>
        public static readonly AttributeDescriptor<int> AttributeReadTimeout = new AttributeDescriptor<int>("ReadTimeout", -1);

        public static readonly AttributeDescriptor<int> AttributeWriteTimeout = new AttributeDescriptor<int>("WriteTimeout", -1);

        public static readonly AttributeDescriptor<bool> AttributeDtrEnable = new AttributeDescriptor<bool>("DtrEnable", false);

        public static readonly AttributeDescriptor<SerialRtsMode> AttributeRtsMode = new AttributeDescriptor<SerialRtsMode>("RtsMode", SerialRtsMode.Disabled);

        public static readonly AttributeDescriptor<bool> AttributeXonXoff = new AttributeDescriptor<bool>("XonXoff", false);
    }
}

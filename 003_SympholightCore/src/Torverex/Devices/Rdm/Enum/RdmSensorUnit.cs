namespace Torverex.Devices.Rdm.Enum
{
    /// <summary>
    /// The unit of an RDM sensor (SENSOR_DEFINITION, ANSI E1.20 table A-13), as the device reports
    /// it in one byte.
    /// </summary>
    public enum RdmSensorUnit : byte
    {
        /// <summary>No unit.</summary>
        None = 0x00,

        /// <summary>Degrees Centigrade.</summary>
        Celsius = 0x01,

        /// <summary>Volts DC.</summary>
        Volt = 0x02,

        /// <summary>Volts AC peak.</summary>
        VoltAcPeak = 0x03,

        /// <summary>Volts AC RMS.</summary>
        VoltAcRms = 0x04,

        /// <summary>Amperes DC.</summary>
        Ampere = 0x05,

        /// <summary>Amperes AC peak.</summary>
        AmpereAcPeak = 0x06,

        /// <summary>Amperes AC RMS.</summary>
        AmpereAcRms = 0x07,

        Hertz = 0x08,

        Ohm = 0x09,

        Watt = 0x0A,

        Kilogram = 0x0B,

        Meter = 0x0C,

        SquareMeter = 0x0D,

        CubicMeter = 0x0E,

        KilogramPerCubicMeter = 0x0F,

        MetersPerSecond = 0x10,

        MetersPerSecondSquared = 0x11,

        Newton = 0x12,

        Joule = 0x13,

        Pascal = 0x14,

        Second = 0x15,

        /// <summary>Angle.</summary>
        Degree = 0x16,

        /// <summary>Solid angle.</summary>
        Steradian = 0x17,

        Candela = 0x18,

        Lumen = 0x19,

        Lux = 0x1A,

        /// <summary>IRE (video level).</summary>
        Ire = 0x1B,

        Byte = 0x1C,
    }
}

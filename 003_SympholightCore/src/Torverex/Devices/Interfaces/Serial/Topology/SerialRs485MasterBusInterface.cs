using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The serial port of a controller that drives an RS-485 line.
    /// </summary>
    public static class SerialRs485MasterBusInterface
    {
        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(SerialRs485MasterBusInterface));
    }
}

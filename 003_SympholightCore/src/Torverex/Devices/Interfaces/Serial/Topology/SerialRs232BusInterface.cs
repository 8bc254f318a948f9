using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The RS-232 serial port of a controller.
    /// </summary>
    public static class SerialRs232BusInterface
    {
        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(SerialRs232BusInterface));
    }
}

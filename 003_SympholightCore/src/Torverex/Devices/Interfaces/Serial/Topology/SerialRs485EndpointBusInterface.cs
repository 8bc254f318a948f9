using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The RS-485 connection of a device on a serial line.
    /// </summary>
    public static class SerialRs485EndpointBusInterface
    {
        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(SerialRs485EndpointBusInterface));
    }
}

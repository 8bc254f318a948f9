using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Topology
{
    /// <summary>
    /// The USB port of a TI USB interface (LCE): its serial number names the live interface the
    /// show device stands for.
    /// </summary>
    public static class TiUsbBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<string> AttributeSerialNo = new AttributeDescriptor<string>("SerialNo", string.Empty);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(TiUsbBusInterface), AttributeSerialNo);
    }
}

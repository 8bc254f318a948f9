using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.EBus.Topology
{
    /// <summary>
    /// The eBus port of a controller that drives an eBus line (the master role of <see cref="EBusBus"/>).
    /// </summary>
    public static class EBusMasterBusInterface
    {
        public const string BusInterfaceTypeName = nameof(EBusMasterBusInterface);

        public static readonly BusInterfaceType Type = new BusInterfaceType(BusInterfaceTypeName);
    }
}

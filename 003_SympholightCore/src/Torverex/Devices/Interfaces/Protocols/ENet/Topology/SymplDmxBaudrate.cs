namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
    /// <summary>
    /// The speed of the DMX output of a Sympl Pro node, in baud (the value of each member); DMX512 runs at 250000 baud.
    /// </summary>
    public enum SymplDmxBaudrate
    {
        Baud250000 = 250000
    }
}

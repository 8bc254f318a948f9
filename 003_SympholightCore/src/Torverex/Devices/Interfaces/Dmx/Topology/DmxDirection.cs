namespace Torverex.Devices.Interfaces.Dmx.Topology
{
    /// <summary>
    /// Which way a DMX port of a controller works: it sends the line (master) or receives it.
    /// </summary>
    public enum DmxDirection
    {
        Master = 0,
        Receiver = 1
    }
}

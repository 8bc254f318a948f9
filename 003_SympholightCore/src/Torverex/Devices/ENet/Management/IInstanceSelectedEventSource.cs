using System;

namespace Torverex.Devices.ENet.Management
{
    /// <summary>
    /// Tells when this instance has been selected on the device (a button on the hardware).
    /// </summary>
    public interface IInstanceSelectedEventSource
    {
        event EventHandler InstanceSelected;
    }
}

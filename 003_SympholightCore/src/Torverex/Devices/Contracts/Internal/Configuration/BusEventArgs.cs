using System;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Names the bus of the system model that was created or deleted.
    /// </summary>
    public class BusEventArgs : EventArgs
    {
        public BusEventArgs(IBus bus)
        {
            Bus = bus;
        }

        public IBus Bus { get; }
    }
}

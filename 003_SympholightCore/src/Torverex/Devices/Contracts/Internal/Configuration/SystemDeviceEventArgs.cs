using System;
using System.Collections.Generic;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Names the devices of the system model that were created or deleted.
    /// </summary>
    public class SystemDeviceEventArgs : EventArgs
    {
        public SystemDeviceEventArgs(IReadOnlyList<ISystemDevice> devices)
        {
            Devices = devices;
        }

        public IReadOnlyList<ISystemDevice> Devices { get; }
    }
}

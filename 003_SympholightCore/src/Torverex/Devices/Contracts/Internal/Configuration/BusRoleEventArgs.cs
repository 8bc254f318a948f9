using System;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Names a device interface that was connected to or disconnected from a bus role.
    /// </summary>
    public class BusRoleEventArgs : EventArgs
    {
        public BusRoleEventArgs(IBusRole busRole, IBusInterface busInterface)
        {
            BusRole = busRole;
            BusInterface = busInterface;
        }

        public IBusRole BusRole { get; }

        public IBusInterface BusInterface { get; }
    }
}

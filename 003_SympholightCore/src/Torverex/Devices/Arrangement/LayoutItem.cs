using System;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// A device of the system model placed on a layout; it is known by the device's ID.
    /// </summary>
    public sealed class LayoutItem : LayoutElement
    {
        private readonly ISystemDevice device;

        public LayoutItem(ISystemDevice device, Layout layout, double posX, double posY, double posZ, double pan, double tilt, double roll, double scaleX, double scaleY, double scaleZ)
            : base(layout, device.ID, posX, posY, posZ, pan, tilt, roll)
        {
            this.device = device;
            ScaleX = scaleX;
            ScaleY = scaleY;
            ScaleZ = scaleZ;
        }

        public ISystemDevice Device => device;

        public override Guid Id => device.ID;
    }
}

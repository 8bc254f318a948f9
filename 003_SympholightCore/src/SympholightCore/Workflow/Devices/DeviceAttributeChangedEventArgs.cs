using System;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;

namespace SympholightCore.Workflow.Devices
{
    /// <summary>
    /// An attribute (other than the name) of a device of the show changed.
    /// </summary>
    internal sealed class DeviceAttributeChangedEventArgs : EventArgs
    {
        public DeviceAttributeChangedEventArgs(IAttributeAccessorBase attribute)
        {
            Attribute = attribute;
        }

        public IAttributeAccessorBase Attribute { get; }
    }
}

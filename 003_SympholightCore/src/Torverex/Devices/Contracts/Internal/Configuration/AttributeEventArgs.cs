using System;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// Names the attribute of the system model that changed.
    /// </summary>
    public class AttributeEventArgs : EventArgs
    {
        public AttributeEventArgs(IAttributeAccessorBase attribute)
        {
            Attribute = attribute;
        }

        public IAttributeAccessorBase Attribute { get; }
    }
}

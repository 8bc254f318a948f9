namespace A
{
    using System;
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;

    /// <summary>
    /// An attribute of a device of the show other than its name changed.
    /// </summary>
    internal sealed class SystemDeviceAttributeChangedEventArgs : EventArgs
    {
        public SystemDeviceAttributeChangedEventArgs(IAttributeAccessorBase attribute)
        {
            this.Attribute = attribute;
        }

        public IAttributeAccessorBase Attribute { get; }
    }
}

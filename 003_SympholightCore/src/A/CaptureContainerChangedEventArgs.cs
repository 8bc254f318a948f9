/*
 * Passes the attribute accessor given at construction to event handlers and exposes it read-only
 * through the Attribute property.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;

namespace A
{
    sealed class CaptureContainerChangedEventArgs : EventArgs
    {
        private readonly IAttributeAccessorBase accessor;
        public CaptureContainerChangedEventArgs(IAttributeAccessorBase config_accessor)
        {
            accessor = config_accessor;
        }
        public IAttributeAccessorBase Attribute { get { return accessor; } }
    }
}

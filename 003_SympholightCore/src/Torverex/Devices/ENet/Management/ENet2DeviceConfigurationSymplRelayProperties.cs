using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.ENet.Management
{
    /// <summary>
    /// The states of the relays of a Sympl node with relay outputs (on: true). No configuration
    /// of this tree registers them yet, so they read their defaults and the property grid leaves
    /// them out.
    /// </summary>
    public static class ENet2DeviceConfigurationSymplRelayProperties
    {
        public static readonly PropertyDescriptor<bool> Relay1Property = new PropertyDescriptor<bool>("Relay1", PropertyAccess.ReadWrite, false, "{0}", false);
        public static readonly PropertyDescriptor<bool> Relay2Property = new PropertyDescriptor<bool>("Relay2", PropertyAccess.ReadWrite, false, "{0}", false);
        public static readonly PropertyDescriptor<bool> Relay3Property = new PropertyDescriptor<bool>("Relay3", PropertyAccess.ReadWrite, false, "{0}", false);
    }
}

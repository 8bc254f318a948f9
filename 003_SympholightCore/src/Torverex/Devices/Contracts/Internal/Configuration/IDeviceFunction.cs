using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// A function of a device, reached through one of its bus interfaces.
    /// </summary>
    public interface IDeviceFunction : IAttributedElement
    {
        IBusInterface BusInterface { get; }

        IDeviceFunctionClass Class { get; }
    }
}

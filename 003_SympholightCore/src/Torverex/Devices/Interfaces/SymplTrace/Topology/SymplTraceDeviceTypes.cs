using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.SymplTrace.Topology
{
    /// <summary>
    /// The device types and the function class of SymplTrace devices.
    /// </summary>
    public static class SymplTraceDeviceTypes
    {
        public static readonly DeviceFunctionClass SymplTraceDeviceClass = new DeviceFunctionClass(nameof(SymplTraceDeviceClass));
    }
}

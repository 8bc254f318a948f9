using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.SymplTrace.Topology
{
    /// <summary>
    /// The device types and the function class of SymplTrace devices.
    /// </summary>
    public static class SymplTraceDeviceTypes
    {
        public static readonly DeviceFunctionClass SymplTraceDeviceClass = new DeviceFunctionClass(nameof(SymplTraceDeviceClass));

        public static readonly SystemDeviceType SymplTraceController = new SystemDeviceType("Torverex", null, "SymplTrace Controller", null, nameof(SymplTraceController), false, null, null);

        public static readonly SystemDeviceType SymplTraceSensor = new SystemDeviceType("Torverex", null, "SymplTrace Sensor", null, nameof(SymplTraceSensor), false, null, null);
    }
}

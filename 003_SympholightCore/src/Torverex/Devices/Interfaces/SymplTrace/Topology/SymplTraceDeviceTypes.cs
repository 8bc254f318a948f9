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

        /// <summary>
        /// The device types that lead SymplTrace sensors (the controllers).
        /// </summary>
        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType> SymplTraceMasterDevices =
            new System.Collections.ObjectModel.ReadOnlyCollection<Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType>(new Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType[] { SymplTraceController });

        /// <summary>
        /// The login of a SymplTrace controller.
        /// </summary>
        public static readonly Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string> AttributeUsername = new Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string>("Username", string.Empty);

        public static readonly Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string> AttributePassword = new Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string>("Password", string.Empty);
    }
}

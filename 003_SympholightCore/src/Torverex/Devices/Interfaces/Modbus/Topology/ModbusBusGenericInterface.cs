using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Modbus.Topology
{
    /// <summary>
    /// What every Modbus device of the show has: the device configuration (registers and values)
    /// it follows, whether it is polled, and the setup of its values.
    /// </summary>
    public static class ModbusBusGenericInterface
    {
        // The attributes are made before the type that lists them.

        /// <summary>
        /// The ID of the Modbus device configuration; empty for none.
        /// </summary>
        public static readonly AttributeDescriptor<Guid> AttributeConfigId = new AttributeDescriptor<Guid>("ConfigId", Guid.Empty);

        public static readonly AttributeDescriptor<bool> AttributeActive = new AttributeDescriptor<bool>("Active", false);

        /// <summary>
        /// The setup of the device's values as text (see ModbusDeviceValueSetupList).
        /// </summary>
        public static readonly AttributeDescriptor<string> AttributeValuesSetup = new AttributeDescriptor<string>("ValuesSetup", string.Empty);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(ModbusBusGenericInterface), AttributeConfigId, AttributeActive, AttributeValuesSetup);
    }
}

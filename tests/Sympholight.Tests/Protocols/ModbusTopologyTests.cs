using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class ModbusTopologyTests
    {
        [Fact]
        public void AModbusDeviceOfTheShowHasItsLineAddressAndConfiguration()
        {
            var model = new SystemModel();
            var device = model.Create(SerialRs485EndpointTypes.SerialModbusDevice, Guid.NewGuid());

            Assert.NotNull(device.FindSoleInterface(SerialRs485EndpointBusInterface.Type));
            var serial = device.FindSoleInterface(ModbusBusSerialInterface.Type);
            var generic = device.FindSoleInterface(ModbusBusGenericInterface.Type);
            Assert.Equal(1, serial.GetAttributeValue(ModbusBusSerialInterface.AttributeBusId));
            Assert.Equal(Guid.Empty, generic.GetAttributeValue(ModbusBusGenericInterface.AttributeConfigId));
            Assert.False(generic.GetAttributeValue(ModbusBusGenericInterface.AttributeActive));

            serial.GetAttribute(ModbusBusSerialInterface.AttributeBusId).Value = 5;
            Assert.Equal(5, serial.GetAttributeValue(ModbusBusSerialInterface.AttributeBusId));
        }
    }
}

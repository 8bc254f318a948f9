using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SympholightCore.Modbus;
using SympholightCore.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Serial;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.DistributedData;
using Torverex.Modbus.Devices;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class ExternalModbusTests
    {
        [Fact]
        public void AModbusDeviceOfTheShowBecomesADeviceOfTheModbusManager()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            using (var serialInterfaces = new SerialInterfaceRepository(devices, new FunctionalInterfaceProvider()))
            using (var modbus = new ExternalModbusManager(new NoShows(), devices, systemModel, serialInterfaces))
            {
                var added = new List<ExternalModbusDevice>();
                modbus.ModbusDeviceAdded += (sender, e) => added.Add(e.ModbusDevice);
                var device = systemModel.Create(SerialRs485EndpointTypes.SerialModbusDevice, Guid.NewGuid());

                var external = Assert.Single(added);
                Assert.Same(external, modbus.GetModbusDevice(device.ID));
                // no configuration yet: nothing to poll
                Assert.Null(external.ModbusDevice);

                var generic = device.FindSoleInterface(ModbusBusGenericInterface.Type);
                device.FindSoleInterface(ModbusBusSerialInterface.Type).GetAttribute(ModbusBusSerialInterface.AttributeBusId).Value = 7;
                generic.GetAttribute(ModbusBusGenericInterface.AttributeConfigId).Value = modbus.DeviceConfigs[0].Id;
                generic.GetAttribute(ModbusBusGenericInterface.AttributeActive).Value = true;

                var serialDevice = Assert.IsAssignableFrom<ISerialModbusDevice>(external.ModbusDevice);
                Assert.Equal(7, serialDevice.BusId);
                Assert.True(serialDevice.IsActive);

                systemModel.Delete(new[] { device });
                Assert.Null(modbus.GetModbusDevice(device.ID));
            }
        }
    }
}

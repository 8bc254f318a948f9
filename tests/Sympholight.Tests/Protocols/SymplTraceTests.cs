using System;
using System.Linq;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class SymplTraceTests
    {
        /// <summary>A sensor box as the devices layer would add it (test double).</summary>
        private sealed class SensorBox : ISymplTraceSensorBox
        {
            public string Name => "Sensor box";
            public LiveDeviceType DeviceType => LiveDeviceType.Unknown;
            public bool IsOnline => true;
            public bool IsAvailable => true;
            public IDeviceConfiguration DeviceConfiguration => null;
            public bool IsDeviceNotificationEnabled { get; set; }
            public event EventHandler IsOnlineChanged { add { } remove { } }
            public event EventHandler IsAvailableChanged { add { } remove { } }
            public event EventHandler NameChanged { add { } remove { } }
            public event EventHandler<ValueEventArgs<SymplTraceSensorData>> SensorDataTransmitted { add { } remove { } }
            public string GetIdentifierString() => "box-1";
            public void UpdateAllSensorData() { }
        }

        [Fact]
        public void WhileEnabledTheRepositoryKeepsTheSensorBoxesOfTheDevicesManager()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var manager = new DevicesManager(new SystemModel(), configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var type = ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0);
            var before = new SensorBox();
            manager.AddLiveDevice(before, type);

            var repository = new SymplTraceRepository(manager);
            Assert.Empty(repository.SensorBoxes);

            repository.IsEnabled = true;
            Assert.Equal(new[] { before }, repository.SensorBoxes);
            var after = new SensorBox();
            manager.AddLiveDevice(after, type);
            Assert.Equal(new[] { before, after }, repository.SensorBoxes);
            manager.RemoveLiveDevice(before);
            Assert.Equal(new[] { after }, repository.SensorBoxes);

            repository.IsEnabled = false;
            Assert.Empty(repository.SensorBoxes);
            manager.AddLiveDevice(new SensorBox(), type);
            Assert.Empty(repository.SensorBoxes);
        }
    }
}

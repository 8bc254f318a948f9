using System;
using System.Collections.Concurrent;
using System.Linq;
using Sympholight.Tests.Devices;
using Torverex.Controllers.DeviceManagement;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.DistributedData;
using Torverex.Fundamentals.Timing;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    /// <summary>
    /// The device layer as the program joins it, with one controller of the show matched to the
    /// stand-in found on the network, and its DMX interfaces.
    /// </summary>
    internal sealed class ControllerLayer : IDisposable
    {
        private readonly LocalENet2Device _local;

        public ControllerLayer(StandInNetwork network, int dmxPorts)
        {
            var pool = new InstanceRepositoryPool();
            var functions = new FunctionRepository[] { new DmxFunctionRepository(new HighResolutionTimer()) };
            var configured = new ConfiguredDeviceRepository(pool, functions);
            SystemModel = new SystemModel();
            Manager = new DevicesManager(SystemModel, configured, new ManagedLiveDeviceRepository(pool, configured, functions));
            ShowController = SystemModel.Create(ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0), Guid.NewGuid());
            ShowController.Name = "Controller 1";
            Manager.GetDmxUniverses(ShowController).Value = Enumerable.Range(1, dmxPorts).ToArray();
            DmxInterfaces = new DmxInterfaceRepository(Manager, new FunctionalInterfaceProvider(), new DiscardingDmxInReceiver());
            DmxInterfaces.Initialize();

            var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
            _local = ControllerDiscoveryTests.StartLocalDevice(network, events);
            Assert.True(events.TryTake(out var found, 5000));
            Controller = new LiveENet2InterfaceLegacy(Manager, (RemoteENet2DeviceLegacy) found.Device);
            Manager.AddLiveDevice(Controller, ENetDeviceTypeMappings.FindSystemDeviceType(found.Device.DeviceType, 0));
            Manager.MatchLiveDeviceToSystemDevice(Manager.GetInterfaces().Single(d => !d.IsShowElement), ShowController);
        }

        public SystemModel SystemModel { get; }

        public DevicesManager Manager { get; }

        public ISystemDevice ShowController { get; }

        public LiveENet2InterfaceLegacy Controller { get; }

        public DmxInterfaceRepository DmxInterfaces { get; }

        public void Dispose()
        {
            DmxInterfaces.Dispose();
            ControllerDiscoveryTests.Stop(_local);
        }
    }
}

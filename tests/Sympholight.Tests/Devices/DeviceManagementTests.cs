using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torverex.Controllers.DeviceManagement;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Repository;
using Torverex.DistributedData;
using Torverex.Fundamentals;
using Torverex.Fundamentals.Timing;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Dmx;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Engine.TestingTool;
using Xunit;

namespace Sympholight.Tests.Devices
{
    [Collection(nameof(StandInNetwork))]
    public class DeviceManagementTests
    {
        /// <summary>
        /// The device layer as the program puts it together: repositories, DMX controllers,
        /// system model and device manager.
        /// </summary>
        private sealed class DeviceLayer
        {
            public DeviceLayer()
            {
                var pool = new InstanceRepositoryPool();
                Controllers = new DmxFunctionRepository(new HighResolutionTimer());
                var functions = new FunctionRepository[] { Controllers };
                var configured = new ConfiguredDeviceRepository(pool, functions);
                SystemModel = new SystemModel();
                Manager = new DevicesManager(SystemModel, configured, new ManagedLiveDeviceRepository(pool, configured, functions));
                Dispatcher = new DmxDispatcher();
                Dispatcher.RegisterDmxProcessors(new IDmxProcessor[] { new DmxControllerOutput(Controllers) });
            }

            public DmxFunctionRepository Controllers { get; }
            public SystemModel SystemModel { get; }
            public DevicesManager Manager { get; }
            public DmxDispatcher Dispatcher { get; }

            public ISystemDevice AddControllerToShow(string name)
            {
                // Created and named in one update, as a show is loaded: the model announces the
                // device when the update ends.
                SystemModel.BeginUpdate();
                var device = SystemModel.Create(ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0), Guid.NewGuid());
                device.Name = name;
                SystemModel.EndUpdate();
                return device;
            }
        }

        private static LiveENet2InterfaceLegacy Discover(DeviceLayer layer, BlockingCollection<ENetPortDiscoveryEventArgs> events)
        {
            Assert.True(events.TryTake(out var found, 5000));
            var controller = new LiveENet2InterfaceLegacy(layer.Manager, (RemoteENet2DeviceLegacy) found.Device);
            layer.Manager.AddLiveDevice(controller, ENetDeviceTypeMappings.FindSystemDeviceType(found.Device.DeviceType, 0));
            return controller;
        }

        private static IReadOnlyList<ReceivedFrame> WaitForFrames(ENetControllerStandIn.ControllerStandIn standIn, int count)
        {
            for (var i = 0; i < 50 && standIn.Frames.Count < count; i++)
                Thread.Sleep(20);
            return standIn.Frames.Select(f => new ReceivedFrame(f.Port, f.Data)).ToArray();
        }

        private sealed class ReceivedFrame
        {
            public ReceivedFrame(int port, byte[] data) { Port = port; Data = data; }
            public int Port { get; }
            public byte[] Data { get; }
        }

        [Fact]
        public void AFoundControllerIsMatchedToTheDeviceOfTheShowThatNamesIt()
        {
            using (var network = new StandInNetwork())
            using (network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var showDevice = layer.AddControllerToShow("Controller 1");
                var managed = layer.Manager.GetManagedDevice(showDevice);
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    var controller = Discover(layer, events);

                    // Not named by the show yet: known, online, outside the show.
                    Assert.Null(managed.LiveDevice);
                    var unmatched = layer.Manager.GetInterfaces().Single(d => !d.IsShowElement);
                    Assert.Same(controller, unmatched.LiveDevice);
                    Assert.True(unmatched.IsOnline);
                    Assert.Equal("Stage left", unmatched.Name);

                    Assert.True(layer.Manager.MatchLiveDeviceToSystemDevice(unmatched, showDevice));
                    Assert.Same(controller, managed.LiveDevice);
                    Assert.True(managed.IsOnline);
                    Assert.Single(layer.Manager.GetInterfaces());

                    // A controller leaving the network leaves the device of the show offline.
                    layer.Manager.RemoveLiveDevice(controller);
                    Assert.Null(managed.LiveDevice);
                    Assert.False(managed.IsOnline);

                    // Found again, it is matched at once.
                    layer.Manager.AddLiveDevice(controller, ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0));
                    Assert.Same(controller, managed.LiveDevice);
                }
                finally
                {
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        [Fact]
        public void AFoundControllerIsMatchedToTheDeviceOfTheShowThatBearsItsName()
        {
            using (var network = new StandInNetwork())
            using (network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var otherName = layer.AddControllerToShow("Stage right");
                var observer = new LiveDevicesShowTopologyObserver(layer.SystemModel, layer.Manager);
                observer.Activate();
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    // No device of the show bears its name: it stays outside the show.
                    var controller = Discover(layer, events);
                    Assert.Null(layer.Manager.GetManagedDevice(otherName).LiveDevice);
                    Assert.Same(controller, layer.Manager.GetInterfaces().Single(d => !d.IsShowElement).LiveDevice);

                    // Renamed to its name, the device of the show takes it at once.
                    otherName.Name = "Stage left";
                    Assert.Same(controller, layer.Manager.GetManagedDevice(otherName).LiveDevice);
                    Assert.DoesNotContain(layer.Manager.GetInterfaces(), d => !d.IsShowElement);

                    // A second device of that name entering the show finds it taken.
                    var sameName = layer.AddControllerToShow("Stage left");
                    Assert.Null(layer.Manager.GetManagedDevice(sameName).LiveDevice);
                    Assert.Same(controller, layer.Manager.GetManagedDevice(otherName).LiveDevice);
                }
                finally
                {
                    observer.Deactivate();
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        [Fact]
        public void ASymplNodeOfTheShowIsAControllerAndAFixtureIsNot()
        {
            var layer = new DeviceLayer();
            new SystemDeviceTypeRegistration(layer.SystemModel).RegisterSystemModelTypes();
            // A show names its device types by manufacturer and model.
            var nodeType = layer.SystemModel.FindDeviceType("Torverex", "SymplDmx");
            Assert.Same(SymplNodeTypes.SymplDmx, nodeType);

            var node = layer.SystemModel.Create(nodeType, Guid.NewGuid());
            var fader = layer.SystemModel.Create(new SystemDeviceType("Torverex", null, "Generic RGB Fader", null, "Generic_RGB_Fader", false, null, null), Guid.NewGuid());

            Assert.Contains(layer.Manager.GetInterfaces(), d => d.SystemDevice == node);
            Assert.DoesNotContain(layer.Manager.GetInterfaces(), d => d.SystemDevice == fader);
            Assert.Contains(layer.Manager.GetEndpointDevices(), d => d.SystemDevice == fader);
        }

        [Fact]
        public void TheControllerListOfTheWebApiShowsTheFoundControllerWithItsNameAndAddress()
        {
            using (var network = new StandInNetwork())
            using (network.StartController("Stage left", lastMacByte: 7))
            {
                var layer = new DeviceLayer();
                var showDevice = layer.AddControllerToShow("Controller 1");
                var infos = new ControllerInfoProvider(layer.Manager);
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    // Before discovery only the device of the show is listed, offline.
                    var before = Assert.Single(infos.GetControllerInfos());
                    Assert.True(before.IsInProject);
                    Assert.False(before.IsOnline);
                    Assert.Null(before.IpAddress);

                    Discover(layer, events);
                    var found = Assert.Single(infos.GetControllerInfos(), c => !c.IsInProject);
                    Assert.True(found.IsOnline);
                    Assert.Equal("Stage left", found.LiveName);
                    Assert.Equal(network.ControllerAddress, found.IpAddress);
                    Assert.Equal(network.HostAddress, found.ConnectedTo);
                    Assert.Equal(new byte[] { 2, 0, 0, 0x5e, 0, 7 }, found.MacAddress.GetAddressBytes());

                    // Matched to the device of the show, the one entry is in the project and online.
                    layer.Manager.MatchLiveDeviceToSystemDevice(layer.Manager.GetInterfaces().Single(d => !d.IsShowElement), showDevice);
                    var matched = Assert.Single(infos.GetControllerInfos());
                    Assert.True(matched.IsInProject);
                    Assert.True(matched.IsOnline);
                    Assert.Equal(showDevice.ID, matched.Id);
                    Assert.Equal(network.ControllerAddress, new SympholightWebApi.Entities.ControllerInfo(matched).IpAddress);
                }
                finally
                {
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        [Fact]
        public void ADeviceOfTheShowRenamedReportsItsNewDisplayName()
        {
            var layer = new DeviceLayer();
            var showDevice = layer.AddControllerToShow("Controller 1");
            var managed = layer.Manager.GetManagedDevice(showDevice);
            var names = new List<string>();
            managed.DisplayNameChanged += (sender, e) => names.Add(e.OldValue + " -> " + e.NewValue);

            showDevice.Name = "Stage left";

            Assert.Equal("Stage left", managed.DisplayName);
            Assert.Equal(new[] { "Controller 1 -> Stage left" }, names);
        }

        [Fact]
        public void AFoundControllerPutIntoTheShowStaysTheSameDevice()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    var controller = Discover(layer, events);
                    var managed = layer.Manager.GetInterfaces().Single();
                    var id = Guid.NewGuid();

                    managed.AddToShow(id);

                    Assert.True(managed.IsShowElement);
                    Assert.Equal(id, managed.SystemDeviceID);
                    Assert.Same(controller, managed.LiveDevice);
                    Assert.Same(managed, layer.Manager.GetManagedDevice(layer.SystemModel.GetDevice(id)));
                    Assert.Single(layer.Manager.GetInterfaces());

                    // Identifying it from the show makes the controller blink.
                    managed.IsDeviceNotificationEnabled = true;
                    for (var i = 0; i < 50 && standIn.BlinkDuration == null; i++)
                        Thread.Sleep(20);
                    Assert.Equal(ushort.MaxValue, standIn.BlinkDuration);
                }
                finally
                {
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        [Fact]
        public void AUniverseGoesToThePortItIsPatchedTo()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var showDevice = layer.AddControllerToShow("Controller 1");
                layer.Manager.GetDmxUniverses(showDevice).Value = new[] { 5, 9 };
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    var controller = Discover(layer, events);
                    var unmatched = layer.Manager.GetInterfaces().Single(d => !d.IsShowElement);
                    Assert.True(layer.Manager.MatchLiveDeviceToSystemDevice(unmatched, showDevice));

                    var universe9 = Enumerable.Range(0, 512).Select(i => (byte) (i % 251)).ToArray();
                    layer.Dispatcher.Dispatch(new Dictionary<int, byte[]> { { 9, universe9 }, { 6, new byte[512] } }, HighResolutionCounter.Microseconds);

                    var frames = WaitForFrames(standIn, 2);
                    Assert.Equal(2, frames.Count);
                    Assert.Equal(universe9, frames.Single(f => f.Port == 1).Data);
                    Assert.All(frames.Single(f => f.Port == 0).Data, b => Assert.Equal(0, b));
                }
                finally
                {
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        [Fact]
        public void ASlotSetOnTheRenderersGoesOutOnTheNextEngineCycleToThePatchedPort()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var showDevice = layer.AddControllerToShow("Controller 1");
                layer.Manager.GetDmxUniverses(showDevice).Value = new[] { 5, 9 };
                // As the program joins them: the merger on the engine's cycle, both renderers on it.
                var engine = new EngineCore(new DesignTimeContent("Content"));
                var merger = new DmxUniverseMerger(layer.Dispatcher, engine);
                var renderer = new DmxRenderer(merger);
                var testingTool = new TestingToolDmxRenderer(merger);
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    Discover(layer, events);
                    layer.Manager.MatchLiveDeviceToSystemDevice(layer.Manager.GetInterfaces().Single(d => !d.IsShowElement), showDevice);
                    renderer.SetSlot(9, 3, 100);
                    testingTool.SetSlot(9, 3, 200);
                    renderer.SetSlot(9, 4, 7);
                    Assert.Empty(WaitForFrames(standIn, 1));

                    engine.Start();
                    ReceivedFrame frame = null;
                    for (var i = 0; i < 100 && frame == null; i++, Thread.Sleep(20))
                        frame = WaitForFrames(standIn, 0).FirstOrDefault(f => f.Port == 1);
                    Assert.NotNull(frame);
                    Assert.Equal(new byte[] { 0, 0, 0, 200, 7, 0 }, frame.Data.Take(6));
                }
                finally
                {
                    engine.Stop();
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        private sealed unsafe class RecordingDmxInReceiver : IDmxInReceiver
        {
            public readonly BlockingCollection<Tuple<int, byte[]>> Frames = new BlockingCollection<Tuple<int, byte[]>>();

            public void HandleReceivedFrame(int universe, long? timestamp, byte startByte, int receivedLength, byte* buffer)
            {
                var data = new byte[receivedLength];
                for (var i = 0; i < receivedLength; i++)
                    data[i] = buffer[i];
                Frames.Add(Tuple.Create(universe, data));
            }
        }

        [Fact]
        public void AFrameComingInOnAPortReachesTheDmxInputUnderItsUniverse()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var showDevice = layer.AddControllerToShow("Controller 1");
                layer.Manager.GetDmxUniverses(showDevice).Value = new[] { 5, 9 };
                var receiver = new RecordingDmxInReceiver();
                var dmxInterfaces = new DmxInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider(), receiver);
                dmxInterfaces.Initialize();
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    Discover(layer, events);
                    Assert.Empty(dmxInterfaces.Interfaces);
                    layer.Manager.MatchLiveDeviceToSystemDevice(layer.Manager.GetInterfaces().Single(d => !d.IsShowElement), showDevice);
                    var dmxInterface = Assert.Single(dmxInterfaces.Interfaces);
                    Assert.Same(showDevice, dmxInterface.Device);
                    var received = new BlockingCollection<DmxDataReceivedEventArgs>();
                    dmxInterface.DmxDataReceived += (sender, e) => received.Add(e);

                    Assert.True(standIn.SendDmxInput(1, new byte[] { 10, 20, 30 }));

                    Assert.True(receiver.Frames.TryTake(out var frame, 10000));
                    Assert.Equal(9, frame.Item1);
                    Assert.Equal(new byte[] { 10, 20, 30 }, frame.Item2);
                    Assert.True(received.TryTake(out var args, 5000));
                    Assert.Equal(1, args.PortIndex);
                    Assert.Equal(3, args.ValidLength);
                }
                finally
                {
                    dmxInterfaces.Dispose();
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }

        [Fact]
        public void NoFramesGoOutWhileMuted()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var layer = new DeviceLayer();
                var showDevice = layer.AddControllerToShow("Controller 1");
                layer.Manager.GetDmxUniverses(showDevice).Value = new[] { 1 };
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = ControllerDiscoveryTests.StartLocalDevice(network, events);
                try
                {
                    Discover(layer, events);
                    layer.Manager.MatchLiveDeviceToSystemDevice(layer.Manager.GetInterfaces().Single(d => !d.IsShowElement), showDevice);
                    var mutedChanges = new List<bool>();
                    layer.Manager.IsMutedChanged += (sender, isMuted) => mutedChanges.Add(isMuted);

                    layer.Manager.SetMuted(true);
                    layer.Dispatcher.Dispatch(new Dictionary<int, byte[]> { { 1, new byte[512] } }, HighResolutionCounter.Microseconds);
                    Assert.Empty(WaitForFrames(standIn, 1));

                    layer.Manager.SetMuted(false);
                    layer.Dispatcher.Dispatch(new Dictionary<int, byte[]> { { 1, new byte[512] } }, HighResolutionCounter.Microseconds);
                    Assert.Single(WaitForFrames(standIn, 1));
                    Assert.Equal(new[] { true, false }, mutedChanges);
                }
                finally
                {
                    ControllerDiscoveryTests.Stop(local);
                }
            }
        }
    }
}

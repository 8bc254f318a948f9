using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using ENetControllerStandIn;
using SympholightCore.AppConfiguration;
using Sympholight.Tests.Devices;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.DistributedData;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    [Collection(nameof(StandInNetwork))]
    public class ArtNetNodeTests
    {
        private sealed class BusType : IBusType
        {
            public string Name => "DmxBus";
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(20);
        }

        [Fact]
        public void ANodeOnTheNetworkIsFoundRenamedAndSentItsUniverse()
        {
            using (var network = new StandInNetwork())
            using (var node = new ArtNetNodeStandIn(network.ControllerAddress, "Node", "Art-Net node 1", network.NamespacePath) { Net = 1, SubNet = 2, OutputUniverses = new byte[] { 3, 4 } })
            {
                var configuration = new SympholightConfiguration { ArtNetEnabled = true, ArtNetDefaultInterface = network.HostAddress.ToString() };
                using (var devices = new ArtNetDeviceRepositorySympholight(configuration))
                {
                    devices.Poll();
                    WaitFor(() => devices.Objects.Count > 0);

                    var device = Assert.Single(devices.Objects);
                    Assert.Equal(network.ControllerAddress, new IPAddress(device.UnicastIp));
                    Assert.Equal("Art-Net node 1", device.LongName);
                    Assert.Equal(new[] { 0x123, 0x124 }, device.OutputPortUniverses);

                    device.SendAddressMessage((byte) DeviceCommand.NoChangeAddress, (byte) DeviceCommand.None, (byte) DeviceCommand.NoChangeSub, "Stage", "Stage left",
                        (uint) UniverseIndices.NoChange, (uint) UniverseIndices.NoChange, 0);
                    WaitFor(() => device.LongName == "Stage left");
                    Assert.Equal("Stage left", node.LongName);
                    Assert.Equal("Stage left", device.LongName);

                    // The show's second DMX universe, mapped to the node's first port, reaches it.
                    var model = new SystemModel();
                    var dmxBus = new BusType();
                    model.Create(dmxBus, Guid.NewGuid(), -1, "U0");
                    var second = Guid.NewGuid();
                    model.Create(dmxBus, second, -1, "U1");
                    var universes = new ArtNetUniverseRepositorySympholight(new InstanceRepositoryPool());
                    universes.CreateUniverse(0x123, second, new IPAddress(device.UnicastIp), false);
                    using (var output = new ArtNetOutputSympholight(universes, model, configuration))
                        output.ProcessDmxFrame(new Dictionary<int, byte[]> { { 1, Enumerable.Repeat((byte) 7, 512).ToArray() } }, 0, 1);
                    WaitFor(() => node.Frames.Count > 0);
                    var frame = Assert.Single(node.Frames);
                    Assert.Equal(0x123, frame.Universe);
                    Assert.All(frame.Data, b => Assert.Equal(7, b));
                }
            }
        }
    }
}

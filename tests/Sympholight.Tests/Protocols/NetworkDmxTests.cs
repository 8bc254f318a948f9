using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Autofac;
using SympholightCore.AppConfiguration;
using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.DistributedData;
using Torverex.Fundamentals;
using Torverex.OldRenderEngine.Dmx;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    /// <summary>
    /// Art-Net and sACN: the show's DMX universes mapped to network universes are sent with every
    /// rendered frame to the address of the mapping (here this machine).
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class NetworkDmxTests
    {
        private sealed class BusType : IBusType
        {
            public string Name => "DmxBus";
        }

        private static (SystemModel model, Guid second) TwoUniverses()
        {
            var model = new SystemModel();
            var type = new BusType();
            model.Create(type, Guid.NewGuid(), -1, "U0");
            var second = Guid.NewGuid();
            model.Create(type, second, -1, "U1");
            return (model, second);
        }

        private static byte[] Frame(byte first)
        {
            var data = new byte[512];
            data[0] = first;
            data[511] = 0x55;
            return data;
        }

        private static byte[] Receive(UdpClient receiver)
        {
            receiver.Client.ReceiveTimeout = 3000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            return receiver.Receive(ref from);
        }

        /// <summary>
        /// The outputs as the program's container registers them with the DMX dispatcher: each
        /// engine cycle sends every mapped universe, dark where nothing was rendered into the
        /// frame; a universe that uses a credit is not sent (no dongle, no credit).
        /// </summary>
        [Fact]
        public void TheProgramsOutputsSendEveryMappedUniverseEachCycleAndNoneThatLacksACredit()
        {
            SympholightInitialization.Initialize();
            var ioc = IoC.BootstrapApplication();
            try
            {
                var configuration = ioc.Resolve<ISympholightConfigurationInternal>();
                configuration.ArtNetEnabled = true;
                configuration.ArtNetDefaultInterface = "127.0.0.1";
                configuration.SacnEnabled = true;
                configuration.SacnLocalInterface = "127.0.0.1";
                var model = ioc.Resolve<ISystemModel>();
                var line = model.Create(DmxBus.Type, Guid.NewGuid(), -1, "Line 1").ID;
                ioc.Resolve<ArtNetUniverseRepositorySympholight>().CreateUniverse(0x1234, line, IPAddress.Loopback, false);
                ioc.Resolve<ArtNetUniverseRepositorySympholight>().CreateUniverse(5, line, IPAddress.Loopback, true);
                ioc.Resolve<StreamingAcnUniverseRepositorySympholight>().CreateUniverse(7, line, IPAddress.Loopback, false);
                using (var artNet = new UdpClient(new IPEndPoint(IPAddress.Loopback, ArtNetOutputSympholight.ArtNetPort)))
                using (var sacn = new UdpClient(new IPEndPoint(IPAddress.Loopback, StreamingAcnOutputSympholight.AcnPort)))
                {
                    ioc.Resolve<DmxDispatcher>().Dispatch(new Dictionary<int, byte[]>(), HighResolutionCounter.Microseconds);

                    var packet = Receive(artNet);
                    Assert.Equal("Art-Net\0", System.Text.Encoding.ASCII.GetString(packet, 0, 8));
                    Assert.Equal(new byte[] { 0x00, 0x50, 0, 14 }, new[] { packet[8], packet[9], packet[10], packet[11] });
                    Assert.Equal(1, packet[12]);
                    // port address 0x1234: sub-net/universe byte 0x34, net 0x12
                    Assert.Equal(0x34, packet[14]);
                    Assert.Equal(0x12, packet[15]);
                    Assert.Equal(512, packet[16] << 8 | packet[17]);
                    Assert.All(packet.Skip(18), b => Assert.Equal(0, b));
                    Assert.False(artNet.Client.Poll(300000, SelectMode.SelectRead), "the universe that uses a credit was sent");
                    packet = Receive(sacn);
                    Assert.Equal(638, packet.Length);
                    Assert.Equal(7, packet[113] << 8 | packet[114]);
                    Assert.All(packet.Skip(126), b => Assert.Equal(0, b));
                }
            }
            finally
            {
                IoC.Dispose();
            }
        }

        [Fact]
        public void NothingIsSentWhileTheProtocolIsOffOrTheUniverseUnmapped()
        {
            var (model, second) = TwoUniverses();
            var repository = new ArtNetUniverseRepositorySympholight(new InstanceRepositoryPool());
            repository.CreateUniverse(3, Guid.Empty, IPAddress.Loopback, false);
            var configuration = new SympholightConfiguration { ArtNetEnabled = true, ArtNetDefaultInterface = "127.0.0.1" };
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, ArtNetOutputSympholight.ArtNetPort)))
            using (var output = new ArtNetOutputSympholight(repository, model, configuration))
            {
                output.ProcessDmxFrame(new Dictionary<int, byte[]> { { 0, Frame(1) }, { 1, Frame(2) } }, 0, 1);
                repository.CreateUniverse(4, second, IPAddress.Loopback, false);
                configuration.ArtNetEnabled = false;
                output.ProcessDmxFrame(new Dictionary<int, byte[]> { { 0, Frame(1) }, { 1, Frame(2) } }, 0, 2);

                Assert.False(receiver.Client.Poll(300000, SelectMode.SelectRead), "a frame was sent");
            }
        }

        [Fact]
        public void ANewUniverseTakesTheLowestFreeNumber()
        {
            var artNet = new ArtNetUniverseRepositorySympholight(new InstanceRepositoryPool());
            var sacn = new StreamingAcnUniverseRepositorySympholight(new InstanceRepositoryPool());
            Assert.Equal(0, artNet.GetNextFreeUniverseNumber());
            Assert.Equal(1, sacn.GetNextFreeUniverseNumber());

            artNet.CreateUniverse(0);
            var second = artNet.CreateUniverse(1);
            artNet.CreateUniverse(3);
            Assert.Equal(2, artNet.GetNextFreeUniverseNumber());
            Assert.True(artNet.DeleteUniverse(second.Identifier));
            Assert.Equal(1, artNet.GetNextFreeUniverseNumber());
        }

        [Theory]
        [InlineData(1, "239.255.0.1")]
        [InlineData(0x0102, "239.255.1.2")]
        [InlineData(63999, "239.255.249.255")]
        public void AnSacnUniverseHasItsOwnMulticastGroup(int universe, string group)
        {
            Assert.Equal(IPAddress.Parse(group), StreamingAcnOutputSympholight.MulticastAddress(universe));
        }

        [Fact]
        public void AnOddArtNetLengthIsPaddedAndLongDataCut()
        {
            Assert.Equal(4, ArtNetOutputSympholight.CreateArtDmx(1, 1, new byte[3])[17]);
            var packet = ArtNetOutputSympholight.CreateArtDmx(0x7FFF, 1, new byte[600]);
            Assert.Equal(18 + 512, packet.Length);
            Assert.Equal(0x7F, packet[15]);
        }
    }
}

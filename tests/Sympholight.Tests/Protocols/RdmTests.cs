using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Contracts.Rdm;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic.Args;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    [Collection(nameof(StandInNetwork))]
    public class RdmTests
    {
        private sealed class Target : IRdmDeviceId
        {
            public ushort ManufacturerId { get; set; }
            public uint DeviceId { get; set; }
            public ushort SubDeviceIndex { get; set; }
        }

        [Fact]
        public void DiscoveryFollowsThePortsRdmSwitchOfTheShowListsItsFixturesAndAGetReturnsTheirValue()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var near = new RdmFixtureStandIn(0x4C55, 0x10) { Label = "Wash 1", StartAddress = 17 };
                var alsoNear = new RdmFixtureStandIn(0x4C55, 0x11) { Label = "Wash 2", StartAddress = 33 };
                var far = new RdmFixtureStandIn(0x0102, 0xCAFE0001) { Label = "Spot", StartAddress = 100 };
                standIn.RdmPorts[0] = new List<RdmFixtureStandIn> { near, alsoNear, far };

                using (var layer = new ControllerLayer(network, 1))
                using (var rdm = new SympholightRdmManager(layer.DmxInterfaces, new RdmModelManager()))
                {
                    new RdmShowTopologyObserver(layer.SystemModel, rdm).Activate();
                    var discovered = new BlockingCollection<RdmDeviceDiscoveryEventArgs>();
                    rdm.RdmDeviceDiscoveryEvent += (sender, e) => discovered.Add(e);
                    var showPort = layer.ShowController.FindDmxOutputs().Single();

                    // RDM is off on the show's port (the attribute's default): nothing is sent to it.
                    Assert.Equal(new bool?[] { false }, rdm.GetControllerRdmStatus(layer.ShowController.ID));
                    Assert.Empty(rdm.Discover(layer.ShowController.ID)[0]);
                    Assert.Equal(0, standIn.RdmRequestCount(0));

                    // Switched on as the authoring tool's RDM tree does: the discovery follows the port's attribute.
                    rdm.SetControllerRdmStatus(layer.ShowController.ID, true);
                    Assert.True(showPort.GetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled));
                    Assert.True(rdm.GetPortRdmStatus(layer.ShowController.ID, 0));
                    Assert.True(SpinWait.SpinUntil(() => discovered.Count(e => e.EventType == RdmDeviceDiscoveryEventType.Discovered) == 3, 10000));

                    var found = rdm.Discover(layer.ShowController.ID);
                    Assert.Equal(new[] { far.DeviceId, near.DeviceId, alsoNear.DeviceId }.OrderBy(d => d), found[0].Select(u => u.DeviceId).OrderBy(d => d));
                    var port = rdm.ModelManager.RunTimeModel.GetTopologyElement(new RdmModelElementId(layer.ShowController.ID, RdmModelElementTarget.Port) { PortId = 0 });
                    Assert.Equal(3, port.ReadOnlyChildrenCollection.Count);
                    var fixture = new RdmIdentifier(new RdmUniqueId(0x4C55, 0x11), null);
                    var element = Assert.Single(rdm.ModelManager.RunTimeModel.FindTopologyElements(fixture));
                    Assert.Equal("Wash 2", element.GetElement(RdmParameterId.DeviceLabel).GetAttribute(RdmParameterId.DeviceLabel).GetTextValue());
                    Assert.Contains(discovered, e => e.EventType == RdmDeviceDiscoveryEventType.Discovered && e.Element == element);

                    Assert.Equal(new byte[] { 0, 33 }, rdm.Get(fixture, RdmParameterId.DmxStartAddress));
                    Assert.True(rdm.Set(fixture, RdmParameterId.DmxStartAddress, new byte[] { 1, 2 }));
                    Assert.Equal(0x102, alsoNear.StartAddress);
                    Assert.Equal(new byte[] { 1, 2 }, rdm.Get(fixture, RdmParameterId.DmxStartAddress));
                    Assert.Equal((ushort) 0x102, ((RdmAttribute<ushort>) element.GetAttribute("DmxStartAddress.1")).Value);

                    // A command of the workflow's sender block: to one device of a port, then to all devices of the controller.
                    var builder = new RdmCommandBuilder();
                    rdm.GetPortById(layer.ShowController.ID, 0).Send(builder.Build(0x82, false, System.Text.Encoding.ASCII.GetBytes("Front")), new Target { ManufacturerId = 0x4C55, DeviceId = 0x10 });
                    Assert.Equal("Front", near.Label);
                    Assert.Null(rdm.GetPortById(layer.ShowController.ID, 1));
                    rdm.GetControllerById(layer.ShowController.ID).Send(builder.Build(0xF0, false, new byte[] { 0, 200 }), null);
                    Assert.All(standIn.RdmPorts[0], f => Assert.Equal(200, f.StartAddress));

                    // A fixture gone from the port is lost at the next discovery; it stays listed as not connected.
                    standIn.RdmPorts[0].Remove(far);
                    rdm.Discover(layer.ShowController.ID);
                    Assert.Equal(new[] { far.DeviceId }, port.ReadOnlyChildrenCollection.Values.Where(d => !d.IsConnected).Select(d => d.Id.DeviceId.Value));
                    Assert.Contains(discovered, e => e.EventType == RdmDeviceDiscoveryEventType.DeviceRemoved && e.Element.Id.DeviceId == far.DeviceId);

                    // Switched off in the show: no more RDM on the port.
                    showPort.SetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled, false);
                    Assert.False(rdm.GetPortRdmStatus(layer.ShowController.ID, 0));
                    var sent = standIn.RdmRequestCount(0);
                    rdm.Discover(layer.ShowController.ID);
                    Assert.Equal(sent, standIn.RdmRequestCount(0));
                }
            }
        }

        [Theory]
        [InlineData("{4C55-0000001A/0}", 0x4C55, 0x1Au, 0)]
        [InlineData("{ffff-FFFFFFFF/12}", 0xFFFF, 0xFFFFFFFFu, 12)]
        public void AFixtureIdentifierIsReadFromItsText(string text, int manufacturer, uint device, int subDevice)
        {
            Assert.True(RdmIdentifier.TryParse(text, out var identifier));
            Assert.Equal(new RdmIdentifier(new RdmUniqueId((ushort) manufacturer, device), (ushort) subDevice), identifier);
            Assert.Equal(text.ToUpperInvariant(), identifier.ToString());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("4C55-0000001A/0")]
        [InlineData("{4C55-001A/0}")]
        [InlineData("{4C55-0000001A/123}")]
        public void ANonIdentifierIsRejected(string text)
        {
            Assert.False(RdmIdentifier.TryParse(text, out var identifier));
            Assert.Equal(RdmIdentifier.Empty, identifier);
        }

        [Fact]
        public void IdentifiersAreEqualByUniqueIdAndSubDevice()
        {
            var uid = new RdmUniqueId(0x4C55, 7);
            Assert.Equal(new RdmIdentifier(uid, null), new RdmIdentifier(uid, 0));
            Assert.NotEqual(new RdmIdentifier(uid, 1), new RdmIdentifier(uid, 2));
            Assert.NotEqual(new RdmIdentifier(uid, null), new RdmIdentifier(new RdmUniqueId(0x4C56, 7), null));
            Assert.True(new RdmUniqueId(0x4C55) == new RdmUniqueId(0x4C55, 0xFFFFFFFF));
            Assert.Equal("FFFF-FFFFFFFF", RdmUniqueId.Broadcast.ToString());
        }

        [Fact]
        public void ADiscoveryAnswerIsReadOnlyWhenItsChecksumHolds()
        {
            var uid = new RdmUniqueId(0x1234, 0x89ABCDEF);
            var answer = RdmPacket.EncodeDiscoveryResponse(uid);
            Assert.True(RdmPacket.TryDecodeDiscoveryResponse(answer.Skip(5).ToArray(), out var read));
            Assert.Equal(uid, read);

            answer[9] ^= 0x01; // two answers on the line spoil a byte
            Assert.False(RdmPacket.TryDecodeDiscoveryResponse(answer, out _));
        }

        [Fact]
        public void APacketIsReadBackAndACorruptOneRejected()
        {
            var packet = new RdmPacket
            {
                Destination = new RdmUniqueId(0x4C55, 0x11), Source = SympholightRdmManager.ControllerUniqueId, TransactionNumber = 9,
                PortIdOrResponseType = 2, SubDevice = 3, CommandClass = RdmPacket.SetCommand, ParameterId = RdmParameterId.DmxStartAddress,
                ParameterData = new byte[] { 1, 2 }
            }.ToBytes();
            Assert.Equal(28, packet.Length);
            Assert.Equal(26, packet[2]);

            var read = RdmPacket.Parse(packet);
            Assert.Equal(new RdmUniqueId(0x4C55, 0x11), read.Destination);
            Assert.Equal(RdmParameterId.DmxStartAddress, read.ParameterId);
            Assert.Equal((ushort) 3, read.SubDevice);
            Assert.Equal(new byte[] { 1, 2 }, read.ParameterData);

            packet[25] ^= 0xFF;
            Assert.Null(RdmPacket.Parse(packet));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Contracts.Internal.Rdm.NetFramework;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Xunit;

namespace Sympholight.Tests.Rdm
{
    /// <summary>
    /// What the authoring tool's RDM views listen to while the RDM manager discovers a port: the
    /// port's discovery flag, the elements read from a found device, and where the device lies.
    /// </summary>
    [Collection(nameof(StandInNetwork))]
    public class RdmViewModelEventsTests
    {
        [Fact]
        public void ADiscoveryFlagsThePortAndReportsTheDeviceLabelElementOfTheFoundDevice()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                standIn.RdmPorts[0] = new List<RdmFixtureStandIn> { new RdmFixtureStandIn(0x4C55, 0x20) { Label = "Spot 2" } };

                using (var layer = new ControllerLayer(network, 1))
                {
                    layer.ShowController.FindDmxOutputs().Single().SetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled, true);
                    // Listened to before the manager starts, which discovers a new controller by itself too.
                    var modelManager = new RdmModelManager();
                    var model = modelManager.RunTimeModel;
                    var portId = new RdmModelElementId(layer.ShowController.ID, RdmModelElementTarget.Port) { PortId = 0 };
                    var port = model.GetOrAddTopologyElement(portId);
                    var discoveryFlags = new List<bool>();
                    port.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(port.IsCurrentlyDiscovered))
                            lock (discoveryFlags)
                                discoveryFlags.Add(port.IsCurrentlyDiscovered);
                    };
                    var elements = new List<RdmModelElementChangedEventArgs>();
                    model.RdmElementChanged += (sender, e) =>
                    {
                        lock (elements)
                            elements.Add(e);
                    };

                    using (var rdm = new SympholightRdmManager(layer.DmxInterfaces, modelManager))
                    {
                        rdm.Discover(layer.ShowController.ID);
                        Assert.True(SpinWait.SpinUntil(() => !port.IsCurrentlyDiscovered, 10000));
                    }

                    lock (discoveryFlags)
                        Assert.Contains(true, discoveryFlags);
                    var device = Assert.Single(model.FindTopologyElements(new RdmIdentifier(new RdmUniqueId(0x4C55, 0x20), null)));
                    Assert.True(device.Id.IsDescendantFrom(portId));
                    Assert.False(portId.IsDescendantFrom(device.Id));
                    RdmModelElementChangedEventArgs label;
                    lock (elements)
                        label = Assert.Single(elements, e => e.ModelElement.Identifier == RdmStaticDefs.DeviceLabel);
                    Assert.Equal(RdmModelEventType.Added, label.EventType);
                    Assert.True(label.IsChildOf(device));
                    Assert.Equal("Spot 2", device.GetAttribute(RdmStaticDefs.DeviceLabel, RdmStaticDefs.DeviceLabel).GetTextValue());
                }
            }
        }

        [Fact]
        public void TheStatusMessagesAFoundDeviceQueuedAreKeptWithTheirTypeAndCountedWhenReportedAgain()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var spot = new RdmFixtureStandIn(0x4C55, 0x30);
                spot.StatusMessages.Add(new KeyValuePair<byte, ushort>(0x04, 0x0001));
                spot.StatusMessages.Add(new KeyValuePair<byte, ushort>(0x12, 0x0002));
                standIn.RdmPorts[0] = new List<RdmFixtureStandIn> { spot };

                using (var layer = new ControllerLayer(network, 1))
                using (var rdm = new SympholightRdmManager(layer.DmxInterfaces, new RdmModelManager()))
                {
                    layer.ShowController.FindDmxOutputs().Single().SetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled, true);
                    rdm.Discover(layer.ShowController.ID);
                    var device = Assert.Single(rdm.ModelManager.RunTimeModel.FindTopologyElements(new RdmIdentifier(new RdmUniqueId(0x4C55, 0x30), null)));
                    var element = device.GetElement(RdmParameterId.StatusMessages);

                    // A cleared advisory (0x12) is no message to show.
                    var error = Assert.IsType<RdmStatusMessageAttribute>(Assert.Single(element.ReadOnlyAttributes.Values));
                    Assert.Equal(RdmStatusMessageType.ESTA_SD_ERROR, error.Value.StatusMessage.StatusType);
                    Assert.Equal((ushort) 0x0001, error.Value.StatusMessage.MessageId);
                    Assert.Equal(RdmFilterStatusType.RdmFilterStatus_Error, device.Status);
                    var occurrences = error.Value.Occurrences;

                    spot.StatusMessages.Add(new KeyValuePair<byte, ushort>(0x04, 0x0001));
                    rdm.Discover(layer.ShowController.ID);
                    // The discovery the manager starts by itself may be the one that reads it.
                    Assert.True(SpinWait.SpinUntil(() => error.Value.Occurrences == occurrences + 1, 10000));
                    Assert.Same(error, Assert.Single(element.ReadOnlyAttributes.Values));
                }
            }
        }
    }
}

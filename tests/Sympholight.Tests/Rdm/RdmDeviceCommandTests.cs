using System.Collections.Generic;
using System.Linq;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using Torverex.Contracts.Rdm;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Xunit;

namespace Sympholight.Tests.Rdm
{
    /// <summary>
    /// The commands the authoring tool's RDM property editor sends to a found device go out through
    /// the program's RDM manager.
    /// </summary>
    [Collection(nameof(StandInNetwork))]
    public class RdmDeviceCommandTests
    {
        [Fact]
        public void AResetASelfTestACommsStatusClearAPresetCaptureAndAPlaybackReachTheDeviceThroughTheRdmManager()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var wash = new RdmFixtureStandIn(0x4C55, 0x10) { Label = "Wash 1", ChecksumFails = 4 };
                standIn.RdmPorts[0] = new List<RdmFixtureStandIn> { wash };

                using (var layer = new ControllerLayer(network, 1))
                using (var rdm = new SympholightRdmManager(layer.DmxInterfaces, new RdmModelManager()))
                {
                    layer.ShowController.FindDmxOutputs().Single().SetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled, true);
                    rdm.Discover(layer.ShowController.ID);
                    var device = Assert.Single(rdm.ModelManager.RunTimeModel.FindTopologyElements(new RdmIdentifier(new RdmUniqueId(0x4C55, 0x10), null)));

                    var reset = Assert.IsType<RdmResetDeviceEventAttribute>(device.GetElement(RdmParameterId.ResetDevice).GetAttribute(RdmParameterId.ResetDevice));
                    Assert.True(reset.ExecuteReset(RdmResetDevice.ResetWarmReboot));
                    Assert.Equal((byte?) 0x01, wash.LastReset);

                    var selfTest = Assert.IsType<RdmPerformSelfTestStateAttribute>(device.GetElement(RdmParameterId.PerformSelfTest).GetAttribute(RdmParameterId.PerformSelfTest));
                    Assert.Equal(RdmValueState.Unknown, selfTest.ValueState);
                    Assert.True(selfTest.PerformTest(0xFF));
                    Assert.Equal((byte) 0xFF, wash.SelfTest);
                    Assert.Equal(RdmValueState.Valid, selfTest.ValueState);
                    Assert.Equal(RdmPerformSelfTestState.InProgress, selfTest.State);

                    var comms = Assert.IsType<RdmCommsStatusAttribute>(device.GetElement(RdmParameterId.CommsStatus).GetAttribute(RdmParameterId.CommsStatus));
                    Assert.Equal(RdmValueState.Valid, comms.ValueState);
                    Assert.Equal((ushort) 4, comms.Value.ChecksumFail);
                    Assert.True(comms.ClearCommStatus());
                    Assert.Equal((ushort) 0, wash.ChecksumFails);
                    Assert.Equal((ushort) 0, comms.Value.ChecksumFail);

                    var capture = Assert.IsType<RdmCapturePresetEventAttribute>(device.GetElement(RdmParameterId.CapturePreset).GetAttribute(RdmParameterId.CapturePreset));
                    Assert.True(capture.CapturePreset(3, 10, 20, 0));
                    Assert.Equal((ushort?) 3, wash.CapturedScene);

                    var playback = Assert.IsType<RdmPresetPlaybackEventAttribute>(device.GetElement(RdmParameterId.PresetPlayback).GetAttribute(RdmParameterId.PresetPlayback));
                    var changed = 0;
                    rdm.ModelManager.RunTimeModel.RdmAttributeChanged += (sender, e) => changed += e.ModelElement == playback ? 1 : 0;
                    Assert.True(playback.PlayPreset(3, 255));
                    Assert.Equal((ushort?) 3, wash.PlayedScene);
                    Assert.Equal((ushort) 3, playback.SceneNumber);
                    Assert.Equal(1, changed);

                    // A device gone from the port does not acknowledge: the last played scene stays.
                    standIn.RdmPorts[0].Clear();
                    Assert.False(playback.PlayPreset(0, 0));
                    Assert.Equal((ushort) 3, playback.SceneNumber);
                }
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Xunit;

namespace Sympholight.Tests.Rdm
{
    /// <summary>
    /// The lock state and the sensor recording the authoring tool's RDM property editor shows are
    /// read and sent through the program's RDM manager.
    /// </summary>
    [Collection(nameof(StandInNetwork))]
    public class RdmLockStateAndSensorTests
    {
        [Fact]
        public void ALockStateChangesOnlyWithThePinAndSensorsRecordOneByOneOrAll()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var spot = new RdmFixtureStandIn(0x4C55, 0x20) { LockPin = 1234 };
                spot.LockStates.AddRange(new[] { "Panel locked", "All locked" });
                spot.Sensors.Add(new KeyValuePair<byte, string>(0x00, "Fan"));
                spot.Sensors.Add(new KeyValuePair<byte, string>(0x03, "Lamp temperature"));
                var wash = new RdmFixtureStandIn(0x4C55, 0x21);
                standIn.RdmPorts[0] = new List<RdmFixtureStandIn> { spot, wash };

                using (var layer = new ControllerLayer(network, 1))
                using (var rdm = new SympholightRdmManager(layer.DmxInterfaces, new RdmModelManager()))
                {
                    layer.ShowController.FindDmxOutputs().Single().SetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled, true);
                    rdm.Discover(layer.ShowController.ID);
                    var device = Assert.Single(rdm.ModelManager.RunTimeModel.FindTopologyElements(new RdmIdentifier(new RdmUniqueId(0x4C55, 0x20), null)));

                    var lockState = Assert.IsType<RdmLockStateEventAttribute>(device.GetElement(RdmParameterId.LockState).GetAttribute(RdmParameterId.LockState));
                    Assert.Equal(new[] { "Panel locked", "All locked" }, device.GetElementsByPrefix("ManufacturerLockStateDescription")
                        .OrderBy(e => ((RdmAttribute<byte>) e.GetAttribute("LockState")).Value).Select(e => ((RdmAttribute<string>) e.GetAttribute("LockStateDescription")).Value));
                    Assert.False(lockState.ChangeLockState(2, 1111));
                    Assert.Equal((byte) 0, lockState.LockState);
                    Assert.True(lockState.ChangeLockState(2, 1234));
                    Assert.Equal((byte) 2, spot.LockState);
                    Assert.Equal((byte) 2, lockState.LockState);

                    var sensors = device.GetElementsByPrefix("SensorDefinition").ToDictionary(e => ((RdmAttribute<string>) e.GetAttribute("Description")).Value);
                    Assert.Equal((byte) 2, ((RdmAttribute<byte>) sensors["Lamp temperature"].GetAttribute("SensorIndex")).Value);
                    Assert.Equal((byte) RdmSensorType.RecordEvents, ((RdmAttribute<byte>) sensors["Lamp temperature"].GetAttribute("SensorType")).Value & 1);
                    var record = Assert.IsType<RdmRecordSensorEventAttribute>(device.GetElement(RdmParameterId.RecordSensors).GetAttribute(RdmParameterId.RecordSensors));
                    Assert.True(record.RecordSensors(2));
                    Assert.Equal((byte?) 1, spot.RecordedSensor);
                    Assert.True(record.RecordSensors(0));
                    Assert.Equal((byte?) 0xFF, spot.RecordedSensor);
                    Assert.Equal(RdmValueState.Valid, record.ValueState);

                    // A device without lock states or sensors gets neither parameter.
                    var plain = Assert.Single(rdm.ModelManager.RunTimeModel.FindTopologyElements(new RdmIdentifier(new RdmUniqueId(0x4C55, 0x21), null)));
                    Assert.Null(plain.GetElement(RdmParameterId.LockState));
                    Assert.Null(plain.GetElement(RdmParameterId.RecordSensors));
                }
            }
        }
    }
}

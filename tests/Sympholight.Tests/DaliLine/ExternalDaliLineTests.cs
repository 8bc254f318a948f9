using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using SympholightCore.AppConfiguration;
using SympholightCore.DaliSL;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Configuration;
using Torverex.Devices.DataCollection;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Xunit;

namespace Sympholight.Tests.DaliLine
{
    [Collection(nameof(StandInNetwork))]
    public class ExternalDaliLineTests
    {
        [Fact]
        public void AddressingTheUnaddressedBallastsMakesTheirLiveDevices()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                standIn.DaliLines[0] = new List<DaliBallastStandIn> { new DaliBallastStandIn(0), new DaliBallastStandIn(255) };

                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var daliManager = new DaliManager())
                {
                    daliInterfaces.Initialize();
                    var engine = daliManager.AddDaliLine(Guid.NewGuid(), DaliLineInputType.Poll, TaskManageType.External);
                    var line = new ExternalDaliLine(engine, layer.Manager, daliManager, "Line 1", null, new DataCollector(), new DateTimeProvider(null, true));
                    engine.DevicesChanged += line.OnDevicesChanged;
                    var ready = new ManualResetEventSlim();
                    line.RunningState += (sender, e) => { if (e.State == ExternalDaliLine.DaliLineStateProgress.LineState.Ready) ready.Set(); };
                    engine.StartEngineThread();
                    line.Connect(0, Assert.Single(daliInterfaces.Interfaces), null);

                    line.StartAddressUnaddressed();

                    Assert.True(ready.Wait(30000));
                    var liveDevice = Assert.Single(line.GetLiveDevices());
                    Assert.IsAssignableFrom<ILiveDaliBallast>(liveDevice);
                    Assert.Equal(1, liveDevice.RealDeviceAddress.ShortAddress);
                    Assert.Equal(1, standIn.DaliLines[0][1].ShortAddress);
                    line.Dispose();
                }
            }
        }

        [Fact]
        public void AChangedBallastSettingIsWrittenToTheBallastAtItsAddress()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                standIn.DaliLines[1] = new List<DaliBallastStandIn> { new DaliBallastStandIn(17) };

                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var daliManager = new DaliManager())
                {
                    daliInterfaces.Initialize();
                    var engine = daliManager.AddDaliLine(Guid.NewGuid(), DaliLineInputType.Poll, TaskManageType.External);
                    var line = new ExternalDaliLine(engine, layer.Manager, daliManager, "Line 2", null, new DataCollector(), new DateTimeProvider(null, true));
                    engine.StartEngineThread();
                    line.Connect(1, Assert.Single(daliInterfaces.Interfaces), null);
                    var ballast = layer.SystemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                    ((BusInterface) ballast.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                        new DaliDeviceAddress(line.LineId, DaliProtocolType.Ballast, 17, 255));
                    var maxLevel = (AttributeAccessor<double>) DaliBallastType.AttributeMaxLevel.CreateAccessor(ballast, a => { });
                    maxLevel.Value = 100.0;

                    line.UpdateDeviceAttribute(ballast, maxLevel);

                    // DTR0 = 254 (100 %, broadcast special command), then STORE DTR AS MAX LEVEL to short address 17.
                    for (var i = 0; i < 100 && !standIn.DaliFrames.Any(f => f.Data.SequenceEqual(new byte[] { 0x23, 0x2A })); i++)
                        Thread.Sleep(20);
                    var frames = standIn.DaliFrames.Select(f => f.Data).ToList();
                    var store = frames.FindIndex(d => d.SequenceEqual(new byte[] { 0x23, 0x2A }));
                    Assert.True(store > 0);
                    Assert.Equal(new byte[] { 0xA3, 254 }, frames[store - 1]);

                    // The line goes off and on again: the kept setting is written once more, as what
                    // was sent just before may not have reached it.
                    var stores = frames.Count(d => d.SequenceEqual(new byte[] { 0x23, 0x2A }));
                    engine.Disconnect();
                    engine.Connect(1);
                    Assert.True(SpinWait.SpinUntil(() => standIn.DaliFrames.Count(f => f.Data.SequenceEqual(new byte[] { 0x23, 0x2A })) > stores, 5000));
                    line.Dispose();
                }
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Torverex.Contracts.Internal.Devices;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali;
using Xunit;
using Command = Torverex.Dali.DaliInstantDeviceCommand.InstantCommandType;

namespace Sympholight.Tests.Protocols
{
    [Collection(nameof(StandInNetwork))]
    public class DaliTests
    {
        [Fact]
        public void AScanFindsTheBallastsOfTheLineAndACommandReachesThem()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var ballast = new DaliBallastStandIn(17);
                standIn.DaliLines[1] = new List<DaliBallastStandIn> { new DaliBallastStandIn(3), ballast, new DaliBallastStandIn(63) };

                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var daliManager = new DaliManager())
                {
                    daliInterfaces.Initialize();
                    var line = daliManager.AddDaliLine(Guid.NewGuid(), DaliLineInputType.Poll, TaskManageType.External);
                    var devices = new BlockingCollection<DaliDevicesEventArgs>();
                    var ready = new ManualResetEventSlim();
                    line.DevicesChanged += (sender, e) => devices.Add(e);
                    line.LineEngineChanged += (sender, e) => { if (e.EventType == DaliLineEngineEventArgs.DaliLineEngineEventType.Ready) ready.Set(); };
                    line.Interface = Assert.Single(daliInterfaces.Interfaces);
                    line.Connect(1);
                    line.StartEngineThread();

                    line.TaskManageMode = TaskManageType.Query;

                    Assert.True(ready.Wait(10000));
                    // Each ballast found is reported as found, then addressed (its live device is made) and online.
                    Assert.Equal(new byte[] { 3, 17, 63 }, devices.Where(d => d.EventType == DaliDevicesEventArgs.DevicesEventType.DeviceFound).Select(d => d.ShortAddress).OrderBy(a => a));
                    Assert.Equal(3, devices.Count(d => d.EventType == DaliDevicesEventArgs.DevicesEventType.DeviceAddressed));
                    Assert.Equal(3, devices.Count(d => d.EventType == DaliDevicesEventArgs.DevicesEventType.DeviceOnline));
                    Assert.All(devices, d => Assert.Equal(DaliProtocolType.Ballast, d.ProtocolType));

                    line.ExecuteDeviceInstantCommand(new DaliInstantDeviceCommand(DaliProtocolType.Ballast, DaliAddressType.Short, 17, Command.Direct, 200));
                    for (var i = 0; i < 100 && ballast.Level != 200; i++)
                        Thread.Sleep(20);
                    Assert.Equal(200, ballast.Level);
                    Assert.Equal(new byte[] { 0x22, 200 }, standIn.DaliFrames.Last().Data);
                    Assert.Equal(1, standIn.DaliFrames.Last().Line);

                    // A ballast gone from the line is lost at the next scan.
                    standIn.DaliLines[1].RemoveAt(0);
                    while (devices.TryTake(out _)) { }
                    ready.Reset();
                    line.TaskManageMode = TaskManageType.Query;
                    Assert.True(ready.Wait(10000));
                    var lost = Assert.Single(devices);
                    Assert.Equal(DaliDevicesEventArgs.DevicesEventType.DeviceLose, lost.EventType);
                    Assert.Equal(3, lost.ShortAddress);
                }
            }
        }

        [Fact]
        public void BallastsWithoutShortAddressGetFreeOnes()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var ballasts = new List<DaliBallastStandIn> { new DaliBallastStandIn(0), new DaliBallastStandIn(255), new DaliBallastStandIn(255), new DaliBallastStandIn(2) };
                standIn.DaliLines[0] = ballasts;

                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var daliManager = new DaliManager())
                {
                    daliInterfaces.Initialize();
                    var line = daliManager.AddDaliLine(Guid.NewGuid(), DaliLineInputType.Poll, TaskManageType.External);
                    var addressed = new BlockingCollection<DaliDevicesEventArgs>();
                    var ready = new ManualResetEventSlim();
                    line.DevicesChanged += (sender, e) => addressed.Add(e);
                    line.LineEngineChanged += (sender, e) => { if (e.EventType == DaliLineEngineEventArgs.DaliLineEngineEventType.Ready) ready.Set(); };
                    line.Interface = Assert.Single(daliInterfaces.Interfaces);
                    line.Connect(0);
                    line.StartEngineThread();

                    line.TaskManageMode = TaskManageType.AddressUnaddressed;

                    Assert.True(ready.Wait(30000));
                    Assert.Equal(new byte[] { 0, 1, 2, 3 }, ballasts.Select(b => b.ShortAddress).OrderBy(a => a));
                    Assert.Equal(0, ballasts[0].ShortAddress);
                    Assert.Equal(2, ballasts[3].ShortAddress);
                    Assert.Equal(new byte[] { 1, 3 }, addressed.Select(e => e.ShortAddress).OrderBy(a => a));
                    Assert.All(addressed, e => Assert.Equal(DaliDevicesEventArgs.DevicesEventType.DeviceAddressed, e.EventType));
                }
            }
        }

        [Theory]
        [InlineData(DaliAddressType.Short, 17, true, 0x23)]
        [InlineData(DaliAddressType.Short, 63, false, 0x7E)]
        [InlineData(DaliAddressType.Group, 5, true, 0x8B)]
        [InlineData(DaliAddressType.Broadcast, 0, false, 0xFE)]
        [InlineData(DaliAddressType.Broadcast, 0, true, 0xFF)]
        public void TheAddressByteCarriesTheAddressAndTheSelectorBit(DaliAddressType type, byte address, bool isCommand, int expected)
        {
            Assert.Equal(expected, DaliInstantDeviceCommand.AddressByte(type, address, isCommand));
        }

        [Fact]
        public void CommandsBecomeTheirForwardFrames()
        {
            IEnumerable<byte[]> Frames(Command command, uint parameter) =>
                new DaliInstantDeviceCommand(DaliProtocolType.Ballast, DaliAddressType.Group, 2, command, parameter).ToFrames().Select(f => f.Data);

            Assert.Equal(new[] { new byte[] { 0x85, 0x17 } }, Frames(Command.GoToScene, 7));
            Assert.Equal(new[] { new byte[] { 0x85, 0x05 } }, Frames(Command.RecallMaxLevel, 0));
            Assert.Equal(new[] { new byte[] { 0x84, 128 } }, Frames(Command.Direct, 128));

            // A configuration command follows the data transfer register and is sent twice.
            var fade = new DaliInstantDeviceCommand(DaliProtocolType.Ballast, DaliAddressType.Short, 1, Command.SetFadeTime, 4).ToFrames();
            Assert.Equal(new[] { new byte[] { 0xA3, 4 }, new byte[] { 0x03, 0x2E } }, fade.Select(f => f.Data));
            Assert.Equal(new[] { false, true }, fade.Select(f => f.SendTwice));
            Assert.All(fade, f => Assert.Equal(16, f.BitCount));
        }

        [Fact]
        public void AControllerFrameKeepsTheBytesOfItsBitCount()
        {
            var frame = (DaliInterfaceCommandFrame) DaliInterfaceCommandFrame.CreateToControllerFrame(2, 0x01, 0x02, 0x03, 24, false, 1);
            Assert.Equal(new byte[] { 1, 2, 3 }, frame.Data);
            Assert.Equal(2, frame.LineNo);
            Assert.Equal(DaliCommandPriority.Highest, frame.CommandPriority);
            Assert.Equal(new byte[] { 1, 2 }, DaliInterfaceCommandFrame.CreateToControllerFrame(0, 1, 2, 3, 16, true, 3).Data);
        }
    }
}

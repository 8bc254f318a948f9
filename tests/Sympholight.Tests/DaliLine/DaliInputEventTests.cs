using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using Torverex.Contracts.Internal.Devices;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali;
using Xunit;

namespace Sympholight.Tests.DaliLine
{
    [Collection(nameof(StandInNetwork))]
    public class DaliInputEventTests
    {
        [Fact]
        public void AButtonPressedOnTheLineReachesTheLineEngineAsAnInputSignalOfItsDevice()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            using (var layer = new ControllerLayer(network, 1))
            using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
            using (var daliManager = new DaliManager())
            {
                daliInterfaces.Initialize();
                var engine = daliManager.AddDaliLine(Guid.NewGuid(), DaliLineInputType.Poll, TaskManageType.External);
                var device = Guid.NewGuid();
                var button = Guid.NewGuid();
                engine.AssignDeviceConfig(DaliProtocolType.Input, 9, 255, device, DaliDeviceType.PushButton,
                    new Dictionary<byte, Tuple<DaliInputInstanceType, Guid>> { { 2, Tuple.Create(DaliInputInstanceType.PushButton, button) } }, null);
                var signals = new List<DaliStdInputSignalEventArgs>();
                var arrived = new ManualResetEventSlim();
                engine.DeviceInputSignal += (sender, e) => { lock (signals) signals.Add((DaliStdInputSignalEventArgs) e); arrived.Set(); };
                engine.StartEngineThread();
                try
                {
                    engine.Interface = Assert.Single(daliInterfaces.Interfaces);
                    engine.Connect(1);
                    // Short press (event 1) of the push button instance of the device at short address 9;
                    // what the line sends before the program has the controller online is lost.
                    for (var i = 0; i < 25 && !arrived.IsSet; i++)
                    {
                        Assert.True(standIn.SendDaliInputEvent(1, 9, 1, 0x001));
                        arrived.Wait(200);
                    }
                    Assert.True(arrived.IsSet, "no input signal arrived");

                    // A button on another line (event 0x010) is no input of this one; the last press
                    // (event 0x008) comes after it.
                    Assert.True(standIn.SendDaliInputEvent(0, 9, 1, 0x010));
                    Assert.True(standIn.SendDaliInputEvent(1, 9, 1, 0x008));
                    Assert.True(SpinWait.SpinUntil(() => { lock (signals) return signals.Any(s => s.EventValue == 0x008); }, 5000));
                    DaliStdInputSignalEventArgs signal;
                    lock (signals)
                    {
                        Assert.DoesNotContain(signals, s => s.EventValue == 0x010);
                        signal = signals.Last();
                    }
                    Assert.Equal(engine.Id, signal.LineEngineId);
                    Assert.Equal(device, signal.DeviceId);
                    Assert.Equal(9, signal.ShortAddress);
                    Assert.Equal(2, signal.InstanceNo);
                    Assert.Equal((byte) DaliInputInstanceType.PushButton, signal.InstanceType);
                    Assert.Equal(button, signal.InstanceId);
                    Assert.Equal(0x008, signal.EventValue);
                }
                finally
                {
                    engine.StopEngineThread();
                }
            }
        }
    }
}

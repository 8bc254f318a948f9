using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Xunit;

namespace Sympholight.Tests.Devices
{
    [Collection(nameof(StandInNetwork))]
    public class ControllerDiscoveryTests
    {
        /// <summary>
        /// Opens the program's ENet port on its adapter address and lets its local ENet2 device
        /// ask who is there.
        /// </summary>
        internal static LocalENet2Device StartLocalDevice(StandInNetwork network, BlockingCollection<ENetPortDiscoveryEventArgs> events)
        {
            var port = new ENetPort("Interface test", PhysicalAddress.None, network.HostAddress, network.SubnetMask);
            port.Enable();
            Assert.True(port.Enabled);
            var local = new LocalENet2Device(ENetDeviceType.Agent, port, new VersionNo(1, 0, 0), new VersionNo(1, 0, 0));
            local.OnEvent += (sender, e) => events.Add(e);
            local.Activate();
            return local;
        }

        internal static void Stop(LocalENet2Device local)
        {
            local.Deactivate();
            local.Port.Disable();
        }

        [Fact]
        public void TheControllerIsFoundWithItsNameAndAddress()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = StartLocalDevice(network, events);
                try
                {
                    Assert.True(events.TryTake(out var found, 5000));
                    Assert.Equal(ENetDiscoveryEvent.Discovered, found.Event);
                    Assert.Equal("Stage left", found.Device.Name);
                    Assert.Equal(network.ControllerAddress, found.Device.IpAddress);
                    Assert.True(found.Device.CanUseIp);
                    Assert.True(standIn.WhoIsThereCount > 0);
                    // Its further announcements keep the one device; none is found twice.
                    Assert.False(events.TryTake(out _, 2500));
                    Assert.Single(local.Devices);

                    // Asked to reset, it is told so.
                    Assert.True(found.Device.ResetDevice());
                    for (var i = 0; i < 50 && standIn.ResetCount == 0; i++)
                        System.Threading.Thread.Sleep(20);
                    Assert.Equal(1, standIn.ResetCount);
                }
                finally
                {
                    Stop(local);
                }
            }
        }

        [Fact]
        public void ASilentControllerIsReportedLost()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = StartLocalDevice(network, events);
                try
                {
                    Assert.True(events.TryTake(out var found, 5000));
                    standIn.Silent = true;
                    Assert.True(events.TryTake(out var lost, 10000));
                    Assert.Equal(ENetDiscoveryEvent.Lost, lost.Event);
                    Assert.Same(found.Device, lost.Device);
                    Assert.False(lost.Device.IsOnline);
                    Assert.Empty(local.Devices);
                }
                finally
                {
                    Stop(local);
                }
            }
        }

        [Fact]
        public void AControllerInAnotherSubnetIsSeenButCannotBeReached()
        {
            using (var network = new StandInNetwork(controllerInOtherSubnet: true))
            using (network.StartController("Wrong subnet"))
            {
                var events = new BlockingCollection<ENetPortDiscoveryEventArgs>();
                var local = StartLocalDevice(network, events);
                try
                {
                    Assert.True(events.TryTake(out var found, 5000));
                    Assert.Equal(network.ControllerAddress, found.Device.IpAddress);
                    Assert.False(found.Device.CanUseIp);
                }
                finally
                {
                    Stop(local);
                }
            }
        }
    }
}

using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using Sympholight.Tests.Protocols;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Xunit;

namespace Sympholight.Tests.Devices
{
    [Collection(nameof(StandInNetwork))]
    public class ControllerConfigurationTests
    {
        /// <summary>
        /// A name and an address set on the configuration of a found controller reach it when the
        /// configuration is saved; the controller takes the name (the stand-in keeps the address
        /// of its namespace), and the program lists it under the new name, as the web API does.
        /// </summary>
        [Fact]
        public void ANameAndAnAddressSavedReachTheControllerWhichIsListedUnderItsNewName()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var received = new BlockingCollection<string>();
                standIn.Log += (sender, text) => { if (text.StartsWith("configuration received")) received.Add(text); };
                using (var layer = new ControllerLayer(network, 1))
                {
                    var configuration = layer.Controller.DeviceConfiguration;
                    var infos = new ControllerInfoProvider(layer.Manager);

                    // The property grid's way: the name, saved at once.
                    Assert.True(configuration.SetPropertyValue(configuration.NameProperty, "Stage right"));
                    configuration.StartSaveConfiguration();
                    Assert.True(received.TryTake(out var text, 5000));
                    Assert.Equal($"configuration received: name Stage right, address {network.ControllerAddress}, mask {network.SubnetMask}", text);
                    Assert.True(SpinWait.SpinUntil(() => infos.GetControllerInfos().Single().LiveName == "Stage right", 5000));

                    // The network page's way: address and mask, then the save.
                    var bytes = network.ControllerAddress.GetAddressBytes();
                    bytes[3] += 7;
                    var address = new IPAddress(bytes);
                    Assert.True(configuration.SetPropertyValue(ENet2DeviceConfigurationSympl.IpAddressProperty, address));
                    Assert.True(configuration.SetPropertyValue(ENet2DeviceConfigurationSympl.SubnetMaskProperty, network.SubnetMask));
                    configuration.StartSaveConfiguration();
                    Assert.True(received.TryTake(out text, 5000));
                    Assert.Equal($"configuration received: name Stage right, address {address}, mask {network.SubnetMask}", text);
                    // The address the controller did not take reads back as its own.
                    Assert.True(SpinWait.SpinUntil(() => network.ControllerAddress.Equals(configuration.GetPropertyValue(ENet2DeviceConfigurationSympl.IpAddressProperty)), 5000));
                }
            }
        }
    }
}

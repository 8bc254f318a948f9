using System.IO;
using System.Linq;
using System.Threading;
using Sympholight.Tests.Devices;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    [Collection(nameof(StandInNetwork))]
    public class FileUploadTests
    {
        [Fact]
        public void AFileAndAFirmwareQueuedForTheControllerOfTheShowReachItWhole()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            using (var layer = new ControllerLayer(network, 1))
            {
                // The controller as the controller tree hands it to the upload window.
                var controller = (IManagedENetInterface) layer.Manager.GetManagedDevice(layer.ShowController).LiveDevice;
                var file = Enumerable.Range(0, 2500).Select(i => (byte) (i * 7)).ToArray();
                var image = Enumerable.Range(0, 1500).Select(i => (byte) (i * 13)).ToArray();
                var done = new ManualResetEventSlim();
                controller.FileTransferStatisticsChanged += (sender, e) => { if (e == null) done.Set(); };

                Assert.True(controller.EnqueueFileUpload(null, "eBSUN.bin", "eBSUN", ENetRunlevel.Operational, false, file));
                using (var stream = new MemoryStream(image))
                    Assert.True(controller.EnqueueFirmwareUpload(null, "EBOOT", false, stream));

                Assert.True(done.Wait(10000));
                Assert.Equal(2, standIn.Uploads.Count);
                var received = standIn.Uploads[0];
                Assert.Equal(new object[] { "eBSUN.bin", "eBSUN", "Operational", false }, new object[] { received.FileName, received.Version, received.Runlevel, received.IsFirmware });
                Assert.Equal(file, received.Data);
                Assert.Equal("EBOOT", standIn.Uploads[1].FileName);
                Assert.True(standIn.Uploads[1].IsFirmware);
                Assert.Equal(image, standIn.Uploads[1].Data);
            }
        }
    }
}

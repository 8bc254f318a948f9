using System;
using System.IO;
using System.Linq;
using Torverex.VideoInput;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class VideoInputTests
    {
        [Fact]
        public void TheModuleListsTheCaptureDevicesOfThisMachineInTheirOrder()
        {
            var root = Path.Combine(Path.GetTempPath(), "sympholight-video-" + Guid.NewGuid().ToString("N"));
            var dev = Directory.CreateDirectory(Path.Combine(root, "dev")).FullName;
            var sys = Directory.CreateDirectory(Path.Combine(root, "sys")).FullName;
            try
            {
                foreach (var name in new[] { "video10", "video2", "videodev", "vcs" })
                    File.WriteAllText(Path.Combine(dev, name), string.Empty);
                Directory.CreateDirectory(Path.Combine(sys, "video2"));
                File.WriteAllText(Path.Combine(sys, "video2", "name"), "USB Camera\n");

                using (var module = new VideoInputModule(new VideoSourceDescriptorProvider(dev, sys)))
                {
                    Assert.True(module.Initialize());
                    Assert.Equal(new[] { "USB Camera", "video10" }, module.CaptureDevices.Select(d => d.ToString()));
                    Assert.Equal(Path.Combine(dev, "video10"), ((LocalVideoCaptureDevice) module.CaptureDevices[1]).DevicePath);
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}

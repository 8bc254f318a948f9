using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.VideoInput.Contracts.Providers;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.VideoInput
{
    /// <summary>
    /// Lists the video capture devices of this machine: on Linux the video4linux devices
    /// (/dev/video0, /dev/video1, ...), named by the driver's name where sysfs gives one.
    /// </summary>
    [SingletonService(typeof(IVideoSourceDescriptorProvider))]
    public sealed class VideoSourceDescriptorProvider : IVideoSourceDescriptorProvider
    {
        private readonly string _deviceDirectory;
        private readonly string _classDirectory;

        public VideoSourceDescriptorProvider()
            : this("/dev", "/sys/class/video4linux")
        {
        }

        internal VideoSourceDescriptorProvider(string deviceDirectory, string classDirectory)
        {
            _deviceDirectory = deviceDirectory;
            _classDirectory = classDirectory;
        }

        public IReadOnlyList<IVideoSourceDescriptor> GetVideoSources()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix || !Directory.Exists(_deviceDirectory))
                return new IVideoSourceDescriptor[0];

            return Directory.GetFiles(_deviceDirectory, "video*")
                .Where(path => int.TryParse(Path.GetFileName(path).Substring(5), out _))
                .OrderBy(path => int.Parse(Path.GetFileName(path).Substring(5)))
                .Select(path => (IVideoSourceDescriptor) new LocalVideoCaptureDevice(ReadName(Path.GetFileName(path)), path))
                .ToList();
        }

        private string ReadName(string deviceName)
        {
            var nameFile = Path.Combine(_classDirectory, deviceName, "name");
            try
            {
                if (File.Exists(nameFile))
                {
                    var name = File.ReadAllText(nameFile).Trim();
                    if (name.Length > 0)
                        return name;
                }
            }
            catch (IOException)
            {
                // no readable name: the device name stands for it
            }
            catch (UnauthorizedAccessException)
            {
            }

            return deviceName;
        }
    }
}

using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.VideoInput
{
    /// <summary>
    /// A video capture device of this machine, known by its device path.
    /// </summary>
    public sealed class LocalVideoCaptureDevice : IVideoSourceDescriptor
    {
        public LocalVideoCaptureDevice(string name, string devicePath)
        {
            Name = name;
            DevicePath = devicePath;
        }

        public string Name { get; }

        public string DevicePath { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}

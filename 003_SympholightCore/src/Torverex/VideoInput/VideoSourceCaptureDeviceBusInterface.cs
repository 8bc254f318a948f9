using Torverex.Fundamentals.DependencyInjection;
using Torverex.VideoInput.Contracts.DeviceManagement;

namespace Torverex.VideoInput
{
    /// <summary>
    /// The bus interface of the video capture devices of this machine.
    /// </summary>
    [SingletonService(typeof(IVideoSourceCaptureDeviceBusInterface))]
    public sealed class VideoSourceCaptureDeviceBusInterface : IVideoSourceCaptureDeviceBusInterface
    {
    }
}

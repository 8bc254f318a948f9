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
        public Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string> AttributeIdentifier { get; } = new Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string>("Identifier", null);

        public Torverex.Devices.Configuration.Attributes.AttributeDescriptor<Contracts.IVideoCaptureFormat> AttributeCaptureFormat { get; } = new Torverex.Devices.Configuration.Attributes.AttributeDescriptor<Contracts.IVideoCaptureFormat>("CaptureFormat", null);

        public Torverex.Devices.Configuration.BusInterfaceType Type => _type ?? (_type = new Torverex.Devices.Configuration.BusInterfaceType("VideoSourceCaptureDeviceBusInterface", AttributeIdentifier, AttributeCaptureFormat));

        private Torverex.Devices.Configuration.BusInterfaceType _type;
    }
}

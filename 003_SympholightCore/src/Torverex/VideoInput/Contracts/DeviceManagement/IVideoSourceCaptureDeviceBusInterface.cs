namespace Torverex.VideoInput.Contracts.DeviceManagement
{
    /// <summary>
    /// The bus interface through which a video capture device of this machine (a camera, a capture
    /// card) is part of the show's system model.
    /// </summary>
    public interface IVideoSourceCaptureDeviceBusInterface
    {
        /// <summary>
        /// The identifier of the capture device on its controller.
        /// </summary>
        Torverex.Devices.Configuration.Attributes.AttributeDescriptor<string> AttributeIdentifier { get; }

        /// <summary>
        /// The format the device captures in.
        /// </summary>
        Torverex.Devices.Configuration.Attributes.AttributeDescriptor<IVideoCaptureFormat> AttributeCaptureFormat { get; }

        /// <summary>
        /// The interface type of a video capture device, with the two attributes above.
        /// </summary>
        Torverex.Devices.Configuration.BusInterfaceType Type { get; }
    }
}

namespace Torverex.VideoInput.Contracts.DeviceManagement
{
    /// <summary>
    /// The bus interface through which a video capture device of this machine (a camera, a capture
    /// card) is part of the show's system model.
    /// </summary>
    public interface IVideoSourceCaptureDeviceBusInterface
    {
    }
}

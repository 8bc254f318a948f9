namespace Torverex.VideoInput.Contracts.DeviceManagement
{
    /// <summary>
    /// The live interface of a video capture device found on the network: its identifier and the
    /// device as its controller reports it.
    /// </summary>
    public interface ILiveVideoSourceCaptureDeviceInterface
    {
        string Identifier { get; }

        object RemoteVideoSourceDevice { get; }
    }
}

using System.Collections.Generic;

namespace Torverex.VideoInput.Contracts.DeviceManagement
{
    /// <summary>
    /// A video capture device as a controller reports it: the formats it can deliver.
    /// </summary>
    public interface IRemoteVideoSourceCaptureDevice
    {
        ICollection<IVideoCaptureFormat> SupportedCaptureFormats { get; }
    }
}

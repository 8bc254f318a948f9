namespace Torverex.VideoInput.Contracts
{
    /// <summary>
    /// A format a video capture device can deliver: the size of its frames.
    /// </summary>
    public interface IVideoCaptureFormat
    {
        System.Drawing.Size FrameDimensions { get; }
    }
}

using Sympholight.Interfaces.Wave3D.Config;

namespace Sympholight.Wave3D.Core
{
    /// <summary>
    /// Plain stand-in for the queue of rendered frames of the 3D layout view: the 3D engine is not
    /// part of this tree and the authoring tool is compiled only. It holds no frames; it only keeps
    /// whether buffering is on.
    /// </summary>
    public class FrameQueueBuffer
    {
        public FrameQueueBuffer(IWaveCanvasConfiguration configuration)
        {
        }

        public bool IsActive { get; set; }
    }
}

namespace Sympholight.Wave3D.Core
{
    /// <summary>
    /// Plain stand-in for the queue of rendered frames of the 3D layout view: the 3D engine is not
    /// part of this tree and the authoring tool is compiled only. It holds no frames.
    /// </summary>
    public class FrameQueueBuffer
    {
    }
}

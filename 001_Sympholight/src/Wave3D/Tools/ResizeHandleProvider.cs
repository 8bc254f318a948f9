using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The resize tool's handles, scaled with the tool by the scene tool manager. Written here from
    /// that caller; the handles are the renderer's and in no file of this tree.
    /// </summary>
    public class ResizeHandleProvider
    {
        public void UpdateToolScale(Vector3 scale)
        {
        }
    }
}

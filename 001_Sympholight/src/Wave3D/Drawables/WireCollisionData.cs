/*
 * A bounding box together with the start index and length of a range.
 */
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Drawables
{
    public struct WireCollisionData
    {
        public BoundingBox BoundingBox;

        public int StartIndex;

        public int Length;
    }
}

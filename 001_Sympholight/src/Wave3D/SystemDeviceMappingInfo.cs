/*
 * A device's position and rotation, each stored as a Vector3.
 */
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D
{
    public struct SystemDeviceMappingInfo
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}

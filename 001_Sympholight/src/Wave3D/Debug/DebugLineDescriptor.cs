/*
 * Describes a debug line: its start and stop points, its color, and an integer frame lifetime.
 */
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Debug
{
    public struct DebugLineDescriptor
    {
        public Vector3 Start;

        public Vector3 Stop;

        public Color Color;

        public int FramesToLife;
    }
}

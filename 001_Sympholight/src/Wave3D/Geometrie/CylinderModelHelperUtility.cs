using System;
using WaveEngine.Common.Math;
using Sympholight.Wave3D.Materials;

namespace Sympholight.Wave3D.Geometrie
{
    /// <summary>
    /// The circles the cylinder meshes are built from: N points on a circle of diameter 1 around
    /// the Z axis, and where these points lie in a device's area of the LED texture.
    /// </summary>
    internal static class CylinderModelHelperUtility
    {
        /// <summary>
        /// The number of points per circle when the caller gives none.
        /// </summary>
        public const int ADefinitionOfN = 32;

        /// <summary>
        /// N points on the circle of radius 0.5, starting on the X axis and going counter-clockwise.
        /// </summary>
        public static Vector2[] GetPositionsOnCircle(int n)
        {
            var result = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                double angle = 2 * Math.PI * i / n;
                result[i] = new Vector2((float)(0.5 * Math.Cos(angle)), (float)(0.5 * Math.Sin(angle)));
            }

            return result;
        }

        /// <summary>
        /// The texture coordinates of the N circle points stretched over the device's area of the
        /// texture (texture Y grows downwards), and as entry N the centre of the area.
        /// </summary>
        public static Vector2[] GetUVsOnCircle(int n, MemoryDescriptor memoryDescriptor)
        {
            var positions = GetPositionsOnCircle(n);
            var result = new Vector2[n + 1];
            float centreX = (memoryDescriptor.X0 + memoryDescriptor.X1) / 2;
            float centreY = (memoryDescriptor.Y0 + memoryDescriptor.Y1) / 2;
            float width = memoryDescriptor.X1 - memoryDescriptor.X0;
            float height = memoryDescriptor.Y1 - memoryDescriptor.Y0;
            for (int i = 0; i < n; i++)
            {
                result[i] = new Vector2(centreX + positions[i].X * width, centreY - positions[i].Y * height);
            }

            result[n] = new Vector2(centreX, centreY);
            return result;
        }
    }
}

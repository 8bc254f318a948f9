using System.Collections.Generic;
using Sympholight.Wave3D.Geometrie;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Collider
{
    /// <summary>
    /// The volume a box drawn in the 3D view selects: the pyramid from the camera through the four
    /// corners of the box (the vertices of a <see cref="SelectionCubeGeometry"/>: the camera
    /// position, then the corners in turn). An element is in it when its position is.
    /// </summary>
    public class SelectionCubeCollider
    {
        private readonly Vector3 apex;
        private readonly Vector3[] normals = new Vector3[4];

        public SelectionCubeCollider(SelectionCubeGeometry geometry)
        {
            IReadOnlyList<Vector3> vertices = geometry.Positions;
            apex = vertices[0];
            Vector3 inside = (vertices[1] + vertices[2] + vertices[3] + vertices[4]) * 0.25f - apex;
            for (int i = 0; i < 4; i++)
            {
                Vector3 normal = Vector3.Cross(vertices[1 + i] - apex, vertices[1 + (i + 1) % 4] - apex);
                // Each side's normal is turned to point into the pyramid, whatever the corners' order.
                normals[i] = Vector3.Dot(normal, inside) < 0 ? -normal : normal;
            }
        }

        public bool Intersects(Transform3D transform)
        {
            Vector3 toPoint = transform.Position - apex;
            foreach (Vector3 normal in normals)
            {
                if (Vector3.Dot(normal, toPoint) < 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}

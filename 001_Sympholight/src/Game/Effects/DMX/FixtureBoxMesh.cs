/*
 * Builds a fixture's box-like geometry from six fixed corner points scaled by h, and returns two
 * WaveEngine meshes that share one vertex buffer. CreateMeshes goes through the single instance to
 * BuildMeshes. BuildMeshes creates the vertex buffer, a 36-index buffer covering all six quads,
 * and a six-index buffer covering one quad. Each call builds new buffers and nothing is cached, so
 * calls need no set order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Attributes;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using A;

#pragma warning disable CS1591

namespace Game.Effects.DMX
{
    internal sealed class FixtureBoxMesh
    {
        // 线程安全，且确保在首次使用前创建实例。
        private FixtureBoxMesh() { }

        /// <summary>
        /// Instance is used only to reach BuildMeshes, which reads no instance fields, so all the
        /// work is done by the static helpers.
        /// </summary>
        private static readonly FixtureBoxMesh Instance = new FixtureBoxMesh();

        /// <summary>
        /// h only sets the scale, because every vertex position is multiplied by h / 4. An h of 0
        /// collapses all vertices onto the origin, and a negative h mirrors them through it.
        /// </summary>
        public static Mesh[] CreateMeshes(float h)
        {
            return Instance.BuildMeshes(h);
        }

        private static VertexBuffer CreateVertexBuffer(float h)
        {
            List<WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture> vertices = new List<WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture>();
            WaveEngine.Common.Math.Vector3[] positions = new WaveEngine.Common.Math.Vector3[]
            {
            new WaveEngine.Common.Math.Vector3(1.732282f,1.620359f,0.5862032f),
            new WaveEngine.Common.Math.Vector3(-1.732058f,1.620358f,0.5862681f),
            new WaveEngine.Common.Math.Vector3(-1.732833f,-1.61985f,0.5864711f),
            new WaveEngine.Common.Math.Vector3(1.73178f,-1.620846f,0.5861748f),
            new WaveEngine.Common.Math.Vector3(1.732065f,1.620358f,-0.5862574f),
            new WaveEngine.Common.Math.Vector3(-1.732285f,1.620349f,-0.5862032f),
            };

            WaveEngine.Common.Math.Vector2[] textures = new WaveEngine.Common.Math.Vector2[]
            {
            new WaveEngine.Common.Math.Vector2(0,1),new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(1,1),
            new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(0,1),
            new WaveEngine.Common.Math.Vector2(0,0),
            new WaveEngine.Common.Math.Vector2(0,1),new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(1,1),
            new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(0,1),
            new WaveEngine.Common.Math.Vector2(0,0),
            new WaveEngine.Common.Math.Vector2(0,1),new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(1,1),
            new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(0,1),
            new WaveEngine.Common.Math.Vector2(0,0),
            new WaveEngine.Common.Math.Vector2(0,1),new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(1,1),
            new WaveEngine.Common.Math.Vector2(1,0),
            new WaveEngine.Common.Math.Vector2(0,1),
            new WaveEngine.Common.Math.Vector2(0,0)
            };

            // Scale factor for positions only: for example h = 8 gives 2, so a corner offset of
            // (1, 0, 0) lands at (2, 0, 0).
            float num = h / 4f;
            int i = 0;
            int num2 = 0;
            while (i < positions.Length)
            {
                WaveEngine.Common.Math.Vector3 cornerInfo = positions[i];
                // The corner with its components rotated to (Y, Z, X). Its cross product with the
                // corner is perpendicular to both, so vector and normal span the plane of this
                // corner's quad.
                WaveEngine.Common.Math.Vector3 vector = new WaveEngine.Common.Math.Vector3(cornerInfo.Y, cornerInfo.Z, cornerInfo.X);
                WaveEngine.Common.Math.Vector3 normal = WaveEngine.Common.Math.Vector3.Cross(cornerInfo, vector);
                // The four points c-v-n, c-v+n, c+v+n and c+v-n go round a parallelogram centred
                // on the corner, so neighbouring vertices are adjacent corners, as the index
                // pattern needs. The normal slot takes the corner point itself, neither the cross
                // product nor scaled by num.
                vertices.Add(new WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture((cornerInfo - vector - normal) * num, cornerInfo, textures[num2]));
                vertices.Add(new WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture((cornerInfo - vector + normal) * num, cornerInfo, textures[num2 + 1]));
                vertices.Add(new WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture((cornerInfo + vector + normal) * num, cornerInfo, textures[num2 + 2]));
                vertices.Add(new WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture((cornerInfo + vector - normal) * num, cornerInfo, textures[num2 + 3]));
                i += 1;
                // Each quad reads textures[num2] to textures[num2 + 3], so six positions use
                // exactly the 24 texture entries. A seventh position without four more entries
                // would index past the end of the array.
                num2 += 4;
            }

            WaveEngine.Common.Graphics.VertexBuffer vertexBuffer = new WaveEngine.Common.Graphics.VertexBuffer(WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture.VertexFormat);
            // The buffer holds 24 vertices, four per position, in position order.
            vertexBuffer.SetData<WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture>(vertices.ToArray(), vertices.Count);
            return vertexBuffer;
        }

        private static WaveEngine.Common.Graphics.IndexBuffer CreateIndexBuffer()
        {
            List<ushort> list = new List<ushort>();
            int num = 0;
            int num2 = 0;
            // Each pass adds six indices for one quad and moves the vertex base on by four, so 36
            // indices take six passes.
            while (num < 36)
            {
                // The triangles (n, n+1, n+2) and (n+2, n+3, n) split each quad along its n to n+2
                // diagonal. Quads run from vertices 0-3 up to 20-23, well inside the ushort range.
                list.Add((ushort)num2);
                list.Add((ushort)(num2 + 1));
                list.Add((ushort)(num2 + 2));
                list.Add((ushort)(num2 + 2));
                list.Add((ushort)(num2 + 3));
                list.Add((ushort)num2);
                num += 6;
                num2 += 4;
            }
            return new WaveEngine.Common.Graphics.IndexBuffer(list.ToArray());
        }

        private Mesh[] BuildMeshes(float h)
        {
            VertexBuffer vertexBuffer = CreateVertexBuffer(h);
            IndexBuffer indexBuffer = CreateIndexBuffer();
            IndexBuffer indexBuffer2 = CreateCapIndexBuffer();
            // Both meshes use the same vertex buffer and the same numeric arguments, and differ
            // only in their index buffer: this one draws all six quads.
            Mesh mesh = new Mesh(0, 48, 0, 0, vertexBuffer, indexBuffer, WaveEngine.Common.Graphics.PrimitiveType.TriangleList, 4)
            {
                Name = MF.IQ(78113)
            };
            // This mesh draws only the quad built from the second position, vertices 4 to 7.
            Mesh mesh2 = new Mesh(0, 48, 0, 0, vertexBuffer, indexBuffer2, WaveEngine.Common.Graphics.PrimitiveType.TriangleList, 4)
            {
                Name = MF.IQ(78157)
            };
            return new Mesh[]
            {
            mesh,
            mesh2
            };
        }

        private static WaveEngine.Common.Graphics.IndexBuffer CreateCapIndexBuffer()
        {
            ushort[] array = new ushort[6];
            // This slot is written first and is not overwritten by the later assignments, so the
            // array ends with 7.
            array[array.Length - 1] = 7;
            // The cap ends up as 4, 5, 7, 5, 6, 7. It splits that quad along the 5 to 7 diagonal,
            // whereas the main index buffer splits the same quad along 4 to 6.
            array[0] = 4;
            array[1] = 5;
            array[2] = 7;
            array[3] = 5;
            array[4] = 6;
            return new WaveEngine.Common.Graphics.IndexBuffer(array);
        }
    }
}

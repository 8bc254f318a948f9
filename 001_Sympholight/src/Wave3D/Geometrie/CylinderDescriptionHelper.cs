/*
 * Builds a cylinder of unit height along z with N points per ring, as two meshes sharing one
 * vertex buffer. The first is a triangle mesh of the front cap, the side wall and a second front
 * fan whose vertices carry texture coordinates from the memory descriptor. The second is a line
 * mesh that outlines the front and back rings. Ring positions and UVs come from
 * CylinderModelHelperUtility, and N falls back to its default when not given. MakeVertexBuffer
 * fills an instance list through MakeVertex and then drops it, so MakeVertex only works while a
 * buffer is being built. Both index builders depend on the vertex order that MakeVertexBuffer
 * writes.
 */
using System;
using System.Collections.Generic;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using Sympholight.Wave3D.Geometrie;
using WaveEngine.Common.Math.Interpolation;
using Sympholight.Wave3D.Materials;
using Sympholight.Wave3D.Utilities;

namespace Sympholight.Wave3D.Geometrie
{
    internal sealed class CylinderDescriptionHelper
    {
        /// <summary>
        /// Scratch list, created at the start of each MakeVertexBuffer call and set to null at its
        /// end. The shared static instance reuses this field on every call.
        /// </summary>
        private List<VertexPositionTextureTextureByte> _vertexPositionTextureTextureByteList = null;

        public CylinderDescriptionHelper() { }

        private static readonly CylinderDescriptionHelper _instance = new CylinderDescriptionHelper();
        public static Mesh[] Make(MemoryDescriptor memoryDescriptor, int? ADefinitionOfN = null)
        {
            return _instance.MakeI(memoryDescriptor, ADefinitionOfN);
        }

        public Mesh[] MakeI(MemoryDescriptor memoryDescriptor, int? ADefinitionOfN = null)
        {
            // A passed N applies to this call only; when N is null, the utility default is read
            // again on every call.
            if (ADefinitionOfN == null)
            {
                ADefinitionOfN = CylinderModelHelperUtility.ADefinitionOfN;
            }

            // With N=0 every loop is skipped, so both index buffers are empty and the vertex
            // buffer holds only the two centre vertices.
            VertexBuffer vertexBuffer = MakeVertexBuffer(memoryDescriptor, ADefinitionOfN.Value);
            IndexBuffer frontIndexBuffer = MakeFrontIndeces(ADefinitionOfN.Value);
            IndexBuffer backIndexBuffer = MakeBackIndeces(ADefinitionOfN.Value);


            // IndexCount / 3 gives 4N triangles: N for the cap, 2N for the side and N for the
            // mapped fan.
            Mesh frontMesh = new Mesh(0, 8, 0, frontIndexBuffer.IndexCount / 3, vertexBuffer, frontIndexBuffer, PrimitiveType.TriangleList, 0)
            {
                Name = "Front side",
                BoundingBox = new BoundingBox(new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f))
            };


            // Line count comes from the back buffer, which holds 4N indices (2N segments).
            Mesh backMesh = new Mesh(0, 8, 0, backIndexBuffer.IndexCount / 2, vertexBuffer, backIndexBuffer, PrimitiveType.LineList, 0)
            {
                Name = "Back side"
            };

            return new Mesh[] { frontMesh, backMesh };
        }

        /// <summary>
        /// Per prima cosa alloca la _vertexPositionTextureTextureByteList a dovere.
        /// Poi inserisce il centro, i due cerchi laterali, il cerchio con le coordinate del monitor e il suo centro.
        /// </summary>
        protected VertexBuffer MakeVertexBuffer(MemoryDescriptor memoryDescriptor, int N)
        {
            // Vertex order for N ring points: 0 is the front centre, 1..N the front ring, N+1..2N
            // the back ring, 2N+1..3N the front ring again with descriptor UVs, and 3N+1 a centre
            // with a descriptor UV. That makes 3N+2 vertices, for example 14 when N=4.
            _vertexPositionTextureTextureByteList = new List<VertexPositionTextureTextureByte>();

            Byte4 mixAree = new Byte4(0, 0, 0, 128);

            Byte4 areaMonitor2D = new Byte4(255, 0, 0, 128);

            var L1 = CylinderModelHelperUtility.GetPositionsOnCircle(N);
            // L2 is read at index N for the mapped centre, so it needs at least N+1 entries.
            var L2 = CylinderModelHelperUtility.GetUVsOnCircle(N, memoryDescriptor);

            MakeVertex(new Vector3(0f, 0f, 0.5f), mixAree, Vector2.Zero);

            for (int i_pos = 0; i_pos < N; i_pos++)
            {
                // Each L1 entry supplies x and y; z is +0.5 for the front ring and -0.5 for the
                // back ring.
                MakeVertex(new Vector3(L1[i_pos], 0.5f), mixAree, Vector2.Zero);
            }

            for (int i_pos = 0; i_pos < N; i_pos++)
            {
                MakeVertex(new Vector3(L1[i_pos], -0.5f), mixAree, Vector2.Zero);
            }

            for (int i_pos = 0; i_pos < N; i_pos++)
            {
                MakeVertex(new Vector3(L1[i_pos], 0.5f), areaMonitor2D, L2[i_pos]);
            }

            MakeVertex(new Vector3(0f, 0f, 0.5f), areaMonitor2D, L2[N]);

            VertexBuffer vertexBuffer = new VertexBuffer(VertexPositionTextureTextureByte.VertexFormat);
            vertexBuffer.SetData(_vertexPositionTextureTextureByteList.ToArray(), _vertexPositionTextureTextureByteList.Count);

            _vertexPositionTextureTextureByteList.Clear();
            _vertexPositionTextureTextureByteList = null;

            return vertexBuffer;
        }

        /// <summary>
        /// Writes uv2 into both texture slots, so the two UVs of each cylinder vertex are equal;
        /// both are zero for body vertices.
        /// </summary>
        private void MakeVertex(Vector3 position, Byte4 color, Vector2 uv2)
        {
            _vertexPositionTextureTextureByteList.Add(new VertexPositionTextureTextureByte(position, uv2, uv2, color));
        }

        private static IndexBuffer MakeFrontIndeces(int N)
        {
            List<ushort> frontIndeces = new List<ushort>();

            // Front cap fan: triangle (0, i+1, i+2), wrapping to vertex 1 on the last step. For
            // N=4 the last triangle is (0, 4, 1).
            for (int i = 0; i < N; i++)
            {
                frontIndeces.Add(0);

                frontIndeces.Add((ushort)(i + 1));

                if (i == N - 1)
                {
                    frontIndeces.Add(1);
                }
                else
                {
                    frontIndeces.Add((ushort)(i + 2));
                }
            }

            // Side wall: each step adds two triangles joining front ring vertex i+1 and its back
            // ring twin i+1+N, with the next index wrapping to 1 or 1+N. For N=4, i=0 gives
            // (2,1,5) and (2,5,6), and i=3 gives (1,4,8) and (1,8,5).
            for (int i = 0; i < N; i++)
            {
                bool is_last_i = i == N - 1;

                if (is_last_i)
                {
                    frontIndeces.Add((ushort)1);
                }
                else
                {
                    frontIndeces.Add((ushort)(i + 2));
                }

                frontIndeces.Add((ushort)(i + 1));

                frontIndeces.Add((ushort)(i + 1 + N));

                if (is_last_i)
                {
                    frontIndeces.Add((ushort)1);
                }
                else
                {
                    frontIndeces.Add((ushort)(i + 2));
                }

                frontIndeces.Add((ushort)(i + 1 + N));

                if (is_last_i)
                {
                    frontIndeces.Add((ushort)(1 + N));
                }
                else
                {
                    frontIndeces.Add((ushort)(i + 2 + N));
                }
            }

            // Mapped fan around centre 3N+1 over vertices 2N+1..3N, listing each pair in the
            // reverse order of the cap fan. For N=4, i=0 gives (13,10,9) and i=3 gives (13,9,12).
            for (int i = 0; i < N; i++)
            {
                frontIndeces.Add((ushort)(3 * N + 1));

                if (i == N - 1)
                {
                    frontIndeces.Add((ushort)(2 * N + 1));
                }
                else
                {
                    frontIndeces.Add((ushort)(2 * N + i + 2));
                }

                frontIndeces.Add((ushort)(2 * N + i + 1));
            }

            // The casts are unchecked, so 3N+1 has to fit in a ushort, which allows N up to 21844.
            // At N=21845 the centre index 65536 wraps to 0.
            return new IndexBuffer(frontIndeces.ToArray());
        }
        /// <summary>
        /// Pairs consecutive ring vertices (front ring, then back) into 4N indices, which describe
        /// line segments and are drawn as a line list.
        /// </summary>
        private static IndexBuffer MakeBackIndeces(int N)
        {
            List<ushort> backIndeces = new List<ushort>();

            // Front ring outline; for N=4 the segments are 1-2, 2-3, 3-4 and 4-1.
            for (int i = 0; i < N; i++)
            {
                backIndeces.Add((ushort)(i + 1));

                if (i == N - 1)
                {
                    backIndeces.Add((ushort)1);
                }
                else
                {
                    backIndeces.Add((ushort)(i + 2));
                }
            }

            // Back ring outline; for N=4 the segments are 5-6, 6-7, 7-8 and 8-5.
            for (int i = 0; i < N; i++)
            {
                backIndeces.Add((ushort)(i + N + 1));

                if (i == N - 1)
                {
                    backIndeces.Add((ushort)(N + 1));
                }
                else
                {
                    backIndeces.Add((ushort)(i + N + 2));
                }
            }

            return new IndexBuffer(backIndeces.ToArray());
        }
    }
}

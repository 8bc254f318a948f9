/*
 * Builds a unit cube centred on the origin as three meshes that share one twelve-vertex buffer: a
 * front quad whose second texture coordinates span the rectangle given by the memory descriptor, a
 * back quad, and a body mesh. MakeVertexBuffer first fits the first texture coordinates to the
 * device's aspect ratio, rotating them for portrait devices. The three index builders then pick
 * vertices from that buffer by fixed positions. The static Make forwards to one instance built
 * through the private constructor, and that instance keeps no state between calls.
 */
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using Sympholight.Wave3D.Geometrie;
using Sympholight.Wave3D.Materials;

namespace Sympholight.Wave3D.Geometrie
{
    internal sealed class CubeDescriptionHelper
    {
        private CubeDescriptionHelper() { }

        private static readonly CubeDescriptionHelper _instance = new CubeDescriptionHelper();
        /// <summary>
        /// Each call builds new vertex and index buffers, so meshes returned by separate calls
        /// share no buffers.
        /// </summary>
        public static Mesh[] Make(MemoryDescriptor memoryDescriptor)
        {
            return _instance.MakeI(memoryDescriptor);
        }

        public Mesh[] MakeI(MemoryDescriptor memoryDescriptor)
        {
            var vertexBuffer = MakeVertexBuffer(memoryDescriptor);
            var frontIndexBuffer = MakeFrontIndeces();
            var backIndexBuffer = MakeBackIndeces();
            var lateralIndexBuffer = MakeLateralIndeces();

            // Draws only vertices 8 to 11, the copies of the z=+0.5 corners that carry the
            // descriptor rectangle as second UV, as two triangles. This is the only mesh given the
            // unit-cube bounding box.
            var frontMesh = new Mesh(0, 8, 0, 2, vertexBuffer, frontIndexBuffer, PrimitiveType.TriangleList, 0)
            {
                Name = "Front side",
                BoundingBox = new BoundingBox(new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f))
            };

            var backMesh = new Mesh(0, 8, 0, 2, vertexBuffer, backIndexBuffer, PrimitiveType.TriangleList, 0)
            {
                Name = "Back side"
            };

            // Twelve triangles: the lateral index list covers all six faces, front and back
            // included, using the plain vertices 0 to 7.
            var lateralMesh = new Mesh(0, 8, 0, 12, vertexBuffer, lateralIndexBuffer, PrimitiveType.TriangleList, 0)
            {
                Name = "Lateral side"
            };

            return new Mesh[] { frontMesh, backMesh, lateralMesh };
        }

        private static VertexBuffer MakeVertexBuffer(MemoryDescriptor memoryDescriptor)
        {
            // Layout: 0-3 are front corners a-d at z=+0.5, 4-7 are back corners e-h at z=-0.5, and
            // 8-11 repeat the front corners with the descriptor rectangle as second UV.
            var vertices = new Geometrie.VertexPositionTextureTextureByte[12];

            float u0 = memoryDescriptor.X0, v0 = memoryDescriptor.Y0,
                  u1 = memoryDescriptor.X1, v1 = memoryDescriptor.Y1;

            Vector3 a = new Vector3(-0.5f, 0.5f, 0.5f);
            Vector3 b = new Vector3(0.5f, 0.5f, 0.5f);
            Vector3 c = new Vector3(0.5f, -0.5f, 0.5f);
            Vector3 d = new Vector3(-0.5f, -0.5f, 0.5f);
            Vector3 e = new Vector3(-0.5f, 0.5f, -0.5f);
            Vector3 f = new Vector3(0.5f, 0.5f, -0.5f);
            Vector3 g = new Vector3(0.5f, -0.5f, -0.5f);
            Vector3 h = new Vector3(-0.5f, -0.5f, -0.5f);

            // First UVs start as the unit square, from corner a top-left around to d bottom-left,
            // and are stretched below.
            Vector2 uvA = new Vector2(0, 0);
            Vector2 uvB = new Vector2(1, 0);
            Vector2 uvC = new Vector2(1, 1);
            Vector2 uvD = new Vector2(0, 1);

            float scale = 1f;

            float deviceWidth = (float)memoryDescriptor.DeviceWidth;
            float deviceHeight = (float)memoryDescriptor.DeviceHeight;
            // Width and height within a millionth of each other count as square, and then the unit
            // UVs stay as they are.
            bool isDeviceSquare = Math.Abs(deviceWidth - deviceHeight) < 0.000001f;

            bool adattaToRuotato = false;

            // Portrait sizes are swapped to landscape so the aspect step below sees width larger
            // than height. The flag makes the UVs get rotated back afterwards.
            if (!isDeviceSquare && deviceWidth < deviceHeight)
            {
                float tmp = deviceWidth;
                deviceWidth = deviceHeight;
                deviceHeight = tmp;
                adattaToRuotato = true;
            }

            if (!isDeviceSquare)
            {
                if (deviceHeight < deviceWidth)
                {
                    // Example for 1920x1080: a2 = 0.5625, which is inverted to about 1.778, so uvB
                    // becomes (1.778, 0) and uvC becomes (1.778, 1). a2 is then reset to scale, so
                    // the V multiply that follows leaves V in 0..1.
                    float a2 = deviceHeight / deviceWidth;
                    if (a2 < scale)
                    {
                        a2 = scale / a2;

                        uvB.X *= a2;
                        uvC.X *= a2;

                        a2 = scale;
                    }
                    uvC.Y *= a2;
                    uvD.Y *= a2;
                }
                else
                {
                    float b2 = deviceWidth / deviceHeight;
                    if (b2 < scale)
                    {
                        b2 = scale / b2;

                        uvC.Y *= b2;
                        uvD.Y *= b2;

                        b2 = scale;
                    }
                    uvB.X *= b2;
                    uvC.X *= b2;
                }
            }

            // Moves each UV one corner along a-b-c-d, a quarter turn of the mapping. For 1080x1920
            // after the stretch: a gets (0,1), b (0,0), c (1.778,0) and d (1.778,1).
            if (adattaToRuotato)
            {
                Vector2 c3 = uvA;
                uvA = uvD;
                uvD = uvC;
                uvC = uvB;
                uvB = c3;
            }

            // Body vertices and descriptor-mapped vertices differ only in the first colour
            // channel, 0 versus 255.
            Byte4 a1 = new Byte4(0, 0, 0, 128);
            Byte4 a3 = new Byte4(255, 0, 0, 128);

            vertices[0] = MakeVertex(a, uvA, Vector2.Zero, a1);
            vertices[1] = MakeVertex(b, uvB, Vector2.Zero, a1);
            vertices[2] = MakeVertex(c, uvC, Vector2.Zero, a1);
            vertices[3] = MakeVertex(d, uvD, Vector2.Zero, a1);
            vertices[4] = MakeVertex(e, uvA, Vector2.Zero, a1);
            vertices[5] = MakeVertex(f, uvB, Vector2.Zero, a1);
            vertices[6] = MakeVertex(g, uvC, Vector2.Zero, a1);
            vertices[7] = MakeVertex(h, uvD, Vector2.Zero, a1);

            // Puts the descriptor rectangle on the front face: top-left a takes (X0,Y0) and
            // bottom-right c takes (X1,Y1).
            vertices[8] = MakeVertex(a, uvA, new Vector2(u0, v0), a3);
            vertices[9] = MakeVertex(b, uvB, new Vector2(u1, v0), a3);
            vertices[10] = MakeVertex(c, uvC, new Vector2(u1, v1), a3);
            vertices[11] = MakeVertex(d, uvD, new Vector2(u0, v1), a3);

            var vertexBuffer = new VertexBuffer(VertexPositionTextureTextureByte.VertexFormat);
            vertexBuffer.SetData(vertices, vertices.Length);

            return vertexBuffer;
        }

        private static VertexPositionTextureTextureByte MakeVertex(Vector3 position, Vector2 uv, Vector2 uv2, Byte4 color)
        {
            return new VertexPositionTextureTextureByte(position, uv, uv2, color);
        }

        private static IndexBuffer MakeFrontIndeces()
        {

            // Two triangles, a-b-c and a-c-d, over the descriptor-mapped copies.
            ushort[] f_indices = new ushort[]
            {
                8, 9, 10, 8, 10, 11
            };

            return new IndexBuffer(f_indices);
        }
        private static IndexBuffer MakeBackIndeces()
        {

            // Back face as f-e-h and f-h-g. Seen from behind the cube, this runs clockwise, the
            // same as the front quad seen from the front.
            ushort[] f_indices = new ushort[]
            {
                5, 4, 7, 5, 7, 6
            };

            return new IndexBuffer(f_indices);
        }
        private static IndexBuffer MakeLateralIndeces()
        {

            // Six quads of two triangles each: front, back (same order as MakeBackIndeces), right
            // (+x), left (-x), top (+y) and bottom (-y).
            ushort[] f_indices = new ushort[]
            {
                0, 1, 2, 0, 2, 3,
                5, 4, 7, 5, 7, 6,
                1, 5, 6, 1, 6, 2,
                4, 0, 3, 4, 3, 7,
                4, 5, 1, 4, 1, 0,
                3, 2, 6, 3, 6, 7
            };
            return new IndexBuffer(f_indices);
        }

    }
}

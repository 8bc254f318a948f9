/*
 * Builds a fixed mesh from hard-coded data. CreateVertexBuffer fills a temporary list with 36
 * position-normal-texture vertices through AddVertex, uploads them to a new VertexBuffer and drops
 * the list. CreateIndexBuffer wraps 36 constant ushort indices in a new IndexBuffer. BuildMesh
 * combines both buffers into a Mesh, and the static Create entry point runs BuildMesh on one
 * shared instance, so each call produces new buffers from the same constants. The vertices field
 * is the only state the methods share, and it is non-null only while CreateVertexBuffer is
 * running.
 */
using System.Collections.Generic;
using A;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Graphics.VertexFormats;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Display
{
    /// <summary>
    /// Sealed with a private constructor, so the only instance is the static one below, and callers
    /// reach it through Create.
    /// </summary>
    internal sealed class CubeMesh
    {
        /// <summary>
        /// Scratch list that collects vertices in order; the position of each entry becomes the
        /// vertex index that the index buffer refers to. CreateVertexBuffer both creates and
        /// releases it, so it is null at all other times.
        /// </summary>
        List<VertexPositionNormalTexture> vertices;
        /// <summary>
        /// Private so that no other instance can exist; the class holds no configuration, so one
        /// instance serves all callers.
        /// </summary>
        private CubeMesh()
        {
        }

        /// <summary>
        /// Created once during type initialization; every Create call goes through it.
        /// </summary>
        static readonly CubeMesh instance = new CubeMesh();

        /// <summary>
        /// Returns a new Mesh on each call, backed by freshly allocated vertex and index buffers;
        /// the shared instance keeps no reference to the result.
        /// </summary>
        public static Mesh Create() {
            return instance.BuildMesh();
        }

        /// <summary>
        /// Allocates the scratch list, appends the 36 vertices in a fixed order, copies them into a
        /// new vertex buffer and then discards the list. The order of the AddVertex calls is the
        /// contract with CreateIndexBuffer: inserting, removing or reordering a call shifts the
        /// index of every later vertex and silently changes which vertices the index buffer points
        /// at.
        /// </summary>
        private VertexBuffer CreateVertexBuffer() {
            this.vertices = new List<VertexPositionNormalTexture>();
            // Vertex index 0. Each call passes position, normal and texture coordinate in that
            // order, and each following call takes the next index.
            AddVertex(
                new Vector3((float)OF.iqd(35409), (float)OF.iqd(35413), (float)OF.iqd(35417)),
                new Vector3((float)OF.iqd(35421), (float)OF.iqd(35425), (float)OF.iqd(35429)),
                new Vector2((float)OF.iqd(35433), (float)OF.iqd(35437))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35441), (float)OF.iqd(35445), (float)OF.iqd(35449)),
                new Vector3((float)OF.iqd(35453), (float)OF.iqd(35457), (float)OF.iqd(35461)),
                new Vector2((float)OF.iqd(35465), (float)OF.iqd(35469))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35473), (float)OF.iqd(35477), (float)OF.iqd(35481)),
                new Vector3((float)OF.iqd(35485), (float)OF.iqd(35489), (float)OF.iqd(35493)),
                new Vector2((float)OF.iqd(35497), (float)OF.iqd(35501))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35505), (float)OF.iqd(35509), (float)OF.iqd(35513)),
                new Vector3((float)OF.iqd(35517), (float)OF.iqd(35521), (float)OF.iqd(35525)),
                new Vector2((float)OF.iqd(35529), (float)OF.iqd(35533))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35537), (float)OF.iqd(35541), (float)OF.iqd(35545)),
                new Vector3((float)OF.iqd(35549), (float)OF.iqd(35553), (float)OF.iqd(35557)),
                new Vector2((float)OF.iqd(35561), (float)OF.iqd(35565))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35569), (float)OF.iqd(35573), (float)OF.iqd(35577)),
                new Vector3((float)OF.iqd(35581), (float)OF.iqd(35585), (float)OF.iqd(35589)),
                new Vector2((float)OF.iqd(35593), (float)OF.iqd(35597))
            );
            // Vertex index 6, counting one per call from index 0 at the first AddVertex.
            AddVertex(
                new Vector3((float)OF.iqd(35601), (float)OF.iqd(35605), (float)OF.iqd(35609)),
                new Vector3((float)OF.iqd(35613), (float)OF.iqd(35617), (float)OF.iqd(35621)),
                new Vector2((float)OF.iqd(35625), (float)OF.iqd(35629))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35633), (float)OF.iqd(35637), (float)OF.iqd(35641)),
                new Vector3((float)OF.iqd(35645), (float)OF.iqd(35649), (float)OF.iqd(35653)),
                new Vector2((float)OF.iqd(35657), (float)OF.iqd(35661))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35665), (float)OF.iqd(35669), (float)OF.iqd(35673)),
                new Vector3((float)OF.iqd(35677), (float)OF.iqd(35681), (float)OF.iqd(35685)),
                new Vector2((float)OF.iqd(35689), (float)OF.iqd(35693))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35697), (float)OF.iqd(35701), (float)OF.iqd(35705)),
                new Vector3((float)OF.iqd(35709), (float)OF.iqd(35713), (float)OF.iqd(35717)),
                new Vector2((float)OF.iqd(35721), (float)OF.iqd(35725))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35729), (float)OF.iqd(35733), (float)OF.iqd(35737)),
                new Vector3((float)OF.iqd(35741), (float)OF.iqd(35745), (float)OF.iqd(35749)),
                new Vector2((float)OF.iqd(35753), (float)OF.iqd(35757))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35761), (float)OF.iqd(35765), (float)OF.iqd(35769)),
                new Vector3((float)OF.iqd(35773), (float)OF.iqd(35777), (float)OF.iqd(35781)),
                new Vector2((float)OF.iqd(35785), (float)OF.iqd(35789))
            );
            // Vertex index 12.
            AddVertex(
                new Vector3((float)OF.iqd(35793), (float)OF.iqd(35797), (float)OF.iqd(35801)),
                new Vector3((float)OF.iqd(35805), (float)OF.iqd(35809), (float)OF.iqd(35813)),
                new Vector2((float)OF.iqd(35817), (float)OF.iqd(35821))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35825), (float)OF.iqd(35829), (float)OF.iqd(35833)),
                new Vector3((float)OF.iqd(35837), (float)OF.iqd(35841), (float)OF.iqd(35845)),
                new Vector2((float)OF.iqd(35849), (float)OF.iqd(35853))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35857), (float)OF.iqd(35861), (float)OF.iqd(35865)),
                new Vector3((float)OF.iqd(35869), (float)OF.iqd(35873), (float)OF.iqd(35877)),
                new Vector2((float)OF.iqd(35881), (float)OF.iqd(35885))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35889), (float)OF.iqd(35893), (float)OF.iqd(35897)),
                new Vector3((float)OF.iqd(35901), (float)OF.iqd(35905), (float)OF.iqd(35909)),
                new Vector2((float)OF.iqd(35913), (float)OF.iqd(35917))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35921), (float)OF.iqd(35925), (float)OF.iqd(35929)),
                new Vector3((float)OF.iqd(35933), (float)OF.iqd(35937), (float)OF.iqd(35941)),
                new Vector2((float)OF.iqd(35945), (float)OF.iqd(35949))
            );
            AddVertex(
                new Vector3((float)OF.iqd(35953), (float)OF.iqd(35957), (float)OF.iqd(35961)),
                new Vector3((float)OF.iqd(35965), (float)OF.iqd(35969), (float)OF.iqd(35973)),
                new Vector2((float)OF.iqd(35977), (float)OF.iqd(35981))
            );
            // Vertex index 18, the first of the second half of the 36 entries.
            AddVertex(
                new Vector3((float)OF.iqd(35985), (float)OF.iqd(35989), (float)OF.iqd(35993)),
                new Vector3((float)OF.iqd(35997), (float)OF.iqd(36001), (float)OF.iqd(36005)),
                new Vector2((float)OF.iqd(36009), (float)OF.iqd(36013))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36017), (float)OF.iqd(36021), (float)OF.iqd(36025)),
                new Vector3((float)OF.iqd(36029), (float)OF.iqd(36033), (float)OF.iqd(36037)),
                new Vector2((float)OF.iqd(36041), (float)OF.iqd(36045))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36049), (float)OF.iqd(36053), (float)OF.iqd(36057)),
                new Vector3((float)OF.iqd(36061), (float)OF.iqd(36065), (float)OF.iqd(36069)),
                new Vector2((float)OF.iqd(36073), (float)OF.iqd(36077))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36081), (float)OF.iqd(36085), (float)OF.iqd(36089)),
                new Vector3((float)OF.iqd(36093), (float)OF.iqd(36097), (float)OF.iqd(36101)),
                new Vector2((float)OF.iqd(36105), (float)OF.iqd(36109))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36113), (float)OF.iqd(36117), (float)OF.iqd(36121)),
                new Vector3((float)OF.iqd(36125), (float)OF.iqd(36129), (float)OF.iqd(36133)),
                new Vector2((float)OF.iqd(36137), (float)OF.iqd(36141))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36145), (float)OF.iqd(36149), (float)OF.iqd(36153)),
                new Vector3((float)OF.iqd(36157), (float)OF.iqd(36161), (float)OF.iqd(36165)),
                new Vector2((float)OF.iqd(36169), (float)OF.iqd(36173))
            );
            // Vertex index 24.
            AddVertex(
                new Vector3((float)OF.iqd(36177), (float)OF.iqd(36181), (float)OF.iqd(36185)),
                new Vector3((float)OF.iqd(36189), (float)OF.iqd(36193), (float)OF.iqd(36197)),
                new Vector2((float)OF.iqd(36201), (float)OF.iqd(36205))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36209), (float)OF.iqd(36213), (float)OF.iqd(36217)),
                new Vector3((float)OF.iqd(36221), (float)OF.iqd(36225), (float)OF.iqd(36229)),
                new Vector2((float)OF.iqd(36233), (float)OF.iqd(36237))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36241), (float)OF.iqd(36245), (float)OF.iqd(36249)),
                new Vector3((float)OF.iqd(36253), (float)OF.iqd(36257), (float)OF.iqd(36261)),
                new Vector2((float)OF.iqd(36265), (float)OF.iqd(36269))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36273), (float)OF.iqd(36277), (float)OF.iqd(36281)),
                new Vector3((float)OF.iqd(36285), (float)OF.iqd(36289), (float)OF.iqd(36293)),
                new Vector2((float)OF.iqd(36297), (float)OF.iqd(36301))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36305), (float)OF.iqd(36309), (float)OF.iqd(36313)),
                new Vector3((float)OF.iqd(36317), (float)OF.iqd(36321), (float)OF.iqd(36325)),
                new Vector2((float)OF.iqd(36329), (float)OF.iqd(36333))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36337), (float)OF.iqd(36341), (float)OF.iqd(36345)),
                new Vector3((float)OF.iqd(36349), (float)OF.iqd(36353), (float)OF.iqd(36357)),
                new Vector2((float)OF.iqd(36361), (float)OF.iqd(36365))
            );
            // Vertex index 30.
            AddVertex(
                new Vector3((float)OF.iqd(36369), (float)OF.iqd(36373), (float)OF.iqd(36377)),
                new Vector3((float)OF.iqd(36381), (float)OF.iqd(36385), (float)OF.iqd(36389)),
                new Vector2((float)OF.iqd(36393), (float)OF.iqd(36397))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36401), (float)OF.iqd(36405), (float)OF.iqd(36409)),
                new Vector3((float)OF.iqd(36413), (float)OF.iqd(36417), (float)OF.iqd(36421)),
                new Vector2((float)OF.iqd(36425), (float)OF.iqd(36429))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36433), (float)OF.iqd(36437), (float)OF.iqd(36441)),
                new Vector3((float)OF.iqd(36445), (float)OF.iqd(36449), (float)OF.iqd(36453)),
                new Vector2((float)OF.iqd(36457), (float)OF.iqd(36461))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36465), (float)OF.iqd(36469), (float)OF.iqd(36473)),
                new Vector3((float)OF.iqd(36477), (float)OF.iqd(36481), (float)OF.iqd(36485)),
                new Vector2((float)OF.iqd(36489), (float)OF.iqd(36493))
            );
            AddVertex(
                new Vector3((float)OF.iqd(36497), (float)OF.iqd(36501), (float)OF.iqd(36505)),
                new Vector3((float)OF.iqd(36509), (float)OF.iqd(36513), (float)OF.iqd(36517)),
                new Vector2((float)OF.iqd(36521), (float)OF.iqd(36525))
            );
            // Vertex index 35, the last one; with 36 vertices in total, every entry in the index
            // buffer has to be in the range 0 to 35.
            AddVertex(
                new Vector3((float)OF.iqd(36529), (float)OF.iqd(36533), (float)OF.iqd(36537)),
                new Vector3((float)OF.iqd(36541), (float)OF.iqd(36545), (float)OF.iqd(36549)),
                new Vector2((float)OF.iqd(36553), (float)OF.iqd(36557))
            );
            // The layout is taken from the vertex type's own format, so it describes the same
            // struct that SetData writes.
            VertexBuffer t = new VertexBuffer(VertexPositionNormalTexture.VertexFormat);
            // ToArray copies the list into an array for upload, and the count passed alongside is
            // the list's length, so the whole array is written.
            t.SetData(
                this.vertices.ToArray(),
                this.vertices.Count
            );
            // Clearing and nulling the field after the upload frees the scratch data; from here on
            // AddVertex would fail on the null list until the next CreateVertexBuffer call
            // recreates it.
            this.vertices.Clear();
            this.vertices = null;
            // Returns the filled buffer; BuildMesh reads the Mesh's vertex count from it.
            return t;
        }
        /// <summary>
        /// Appends one vertex to the scratch list; it works only while CreateVertexBuffer has the
        /// list allocated, and the order of calls defines each vertex's index.
        /// </summary>
        private void AddVertex(Vector3 position, Vector3 normal, Vector2 texCoord)
        {
            // Each vertex is packed into the engine's position-normal-texture struct, the same
            // type whose format the vertex buffer is created with.
            this.vertices.Add(
                new VertexPositionNormalTexture(position, normal, texCoord)
            );
        }

        /// <summary>
        /// Static because it uses no instance state. The 36 indices are constants, each narrowed to
        /// ushort, so every value must fit in 0 to 65535 and, to point at a real vertex, stay below
        /// the vertex count of 36.
        /// </summary>
        private static IndexBuffer CreateIndexBuffer() {
            // The constants are collected in a list and converted to an array, and a new
            // IndexBuffer is created on every call.
            return new IndexBuffer(
                new List<ushort>
                {
                    (ushort)OF.IQ(36561),
                    (ushort)OF.IQ(36565),
                    (ushort)OF.IQ(36569),
                    (ushort)OF.IQ(36573),
                    (ushort)OF.IQ(36577),
                    (ushort)OF.IQ(36581),
                    (ushort)OF.IQ(36585),
                    (ushort)OF.IQ(36589),
                    (ushort)OF.IQ(36593),
                    (ushort)OF.IQ(36597),
                    (ushort)OF.IQ(36601),
                    (ushort)OF.IQ(36605),
                    (ushort)OF.IQ(36609),
                    (ushort)OF.IQ(36613),
                    (ushort)OF.IQ(36617),
                    (ushort)OF.IQ(36621),
                    (ushort)OF.IQ(36625),
                    (ushort)OF.IQ(36629),
                    (ushort)OF.IQ(36633),
                    (ushort)OF.IQ(36637),
                    (ushort)OF.IQ(36641),
                    (ushort)OF.IQ(36645),
                    (ushort)OF.IQ(36649),
                    (ushort)OF.IQ(36653),
                    (ushort)OF.IQ(36657),
                    (ushort)OF.IQ(36661),
                    (ushort)OF.IQ(36665),
                    (ushort)OF.IQ(36669),
                    (ushort)OF.IQ(36673),
                    (ushort)OF.IQ(36677),
                    (ushort)OF.IQ(36681),
                    (ushort)OF.IQ(36685),
                    (ushort)OF.IQ(36689),
                    (ushort)OF.IQ(36693),
                    (ushort)OF.IQ(36697),
                    (ushort)OF.IQ(36701)
                }.ToArray()
            );
        }

        /// <summary>
        /// Builds the vertex buffer before the index buffer. The two are independent, but both must
        /// exist before the Mesh is assembled, because its counts are read from them.
        /// </summary>
        public Mesh BuildMesh() {
            VertexBuffer vertexBuffer = CreateVertexBuffer();
            IndexBuffer indexBuffer = CreateIndexBuffer();
            // The vertex count is read from the buffer rather than hard-coded, so it follows any
            // change to the AddVertex list. The fourth argument is the index count divided by a
            // constant using integer division, so an index count that is not a multiple of that
            // divisor drops the remainder.
            return new Mesh(
                OF.IQ(36705),
                vertexBuffer.VertexCount,
                OF.IQ(36709),
                indexBuffer.IndexCount / OF.IQ(36713),
                vertexBuffer,
                indexBuffer,
                (PrimitiveType)OF.IQ(36717),
                OF.IQ(36721)
            );
        }

    }
}

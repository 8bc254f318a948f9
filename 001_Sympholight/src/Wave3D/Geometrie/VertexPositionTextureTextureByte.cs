using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Geometrie
{
    /// <summary>
    /// A vertex with a position, two texture coordinates (the face and the device's area in the
    /// LED texture) and a byte colour.
    /// </summary>
    public struct VertexPositionTextureTextureByte
    {
        public static readonly VertexBufferFormat VertexFormat = new VertexBufferFormat(36);

        public Vector3 Position;
        public Vector2 TexCoord;
        public Vector2 TexCoord2;
        public Byte4 Color;

        public VertexPositionTextureTextureByte(Vector3 position, Vector2 texCoord, Vector2 texCoord2, Byte4 color)
        {
            Position = position;
            TexCoord = texCoord;
            TexCoord2 = texCoord2;
            Color = color;
        }
    }
}

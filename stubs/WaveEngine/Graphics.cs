// Compile-only stand-in for WaveEngine's graphics types (WaveEngine.Common.Graphics and its
// VertexFormats): colours, vertex and index buffers, meshes, textures and the graphics device.
// Buffers keep the data handed to them; nothing is sent to a GPU.
using System;
using System.Collections.Generic;
using WaveEngine.Common.Math;

namespace WaveEngine.Common.Graphics
{
    /// <summary>A colour of four bytes.</summary>
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b, byte a = 255) { R = r; G = g; B = b; A = a; }

        public Color(int r, int g, int b, int a = 255) : this((byte)r, (byte)g, (byte)b, (byte)a) { }

        public Color(float r, float g, float b, float a = 1f)
            : this((byte)(r * 255), (byte)(g * 255), (byte)(b * 255), (byte)(a * 255)) { }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Red => new Color(255, 0, 0);
        public static Color Green => new Color(0, 128, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Yellow => new Color(255, 255, 0);
        public static Color Cyan => new Color(0, 255, 255);
        public static Color Magenta => new Color(255, 0, 255);
        public static Color Lime => new Color(0, 255, 0);
        public static Color Gold => new Color(255, 215, 0);
        public static Color Teal => new Color(0, 128, 128);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Orange => new Color(255, 165, 0);
        public static Color PaleVioletRed => new Color(219, 112, 147);
        public static Color MediumSpringGreen => new Color(0, 250, 154);

        public static Color operator *(Color c, float f) => new Color((byte)(c.R * f), (byte)(c.G * f), (byte)(c.B * f), (byte)(c.A * f));

        public static Color operator +(Color a, Color b) => new Color((byte)System.Math.Min(255, a.R + b.R), (byte)System.Math.Min(255, a.G + b.G), (byte)System.Math.Min(255, a.B + b.B), (byte)System.Math.Min(255, a.A + b.A));

        public static bool operator ==(Color a, Color b) => a.Equals(b);

        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;

        public override bool Equals(object obj) => obj is Color c && Equals(c);

        public override int GetHashCode() => (R << 24) | (G << 16) | (B << 8) | A;
    }

    /// <summary>Four bytes.</summary>
    public struct Byte4
    {
        public byte X, Y, Z, W;

        public Byte4(byte x, byte y, byte z, byte w) { X = x; Y = y; Z = z; W = w; }
    }

    /// <summary>How vertices make primitives.</summary>
    public enum PrimitiveType
    {
        TriangleList,
        TriangleStrip,
        LineList,
        LineStrip,
        PointList
    }

    /// <summary>Describes the layout of a vertex type.</summary>
    public class VertexBufferFormat
    {
        public VertexBufferFormat(int stride)
        {
            Stride = stride;
        }

        public int Stride { get; }
    }

    /// <summary>A vertex type's buffer content.</summary>
    public interface IVertexBuffer
    {
        int VertexCount { get; }

        VertexBufferFormat VertexBufferFormat { get; }
    }

    /// <summary>Holds the vertices of a mesh.</summary>
    public class VertexBuffer : IVertexBuffer
    {
        private Array _data;

        public VertexBuffer(VertexBufferFormat format)
        {
            VertexBufferFormat = format;
        }

        public VertexBufferFormat VertexBufferFormat { get; }

        public int VertexCount { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(data, data.Length);
        }

        public void SetData<T>(T[] data, int count) where T : struct
        {
            _data = data;
            VertexCount = count;
        }
    }

    /// <summary>Holds the indices of a mesh.</summary>
    public class IndexBuffer
    {
        public IndexBuffer(ushort[] indices)
        {
            Data = indices;
        }

        public ushort[] Data { get; private set; }

        public int IndexCount => Data?.Length ?? 0;

        public void SetData(ushort[] indices)
        {
            Data = indices;
        }
    }

    /// <summary>A piece of geometry: a range of a vertex and an index buffer.</summary>
    public class Mesh
    {
        public Mesh(int vertexOffset, int numVertices, int indexOffset, int numPrimitives, IVertexBuffer vertexBuffer, IndexBuffer indexBuffer, PrimitiveType primitiveType, int materialIndex = 0)
        {
            MaterialIndex = materialIndex;
            VertexOffset = vertexOffset;
            NumVertices = numVertices;
            IndexOffset = indexOffset;
            NumPrimitives = numPrimitives;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            PrimitiveType = primitiveType;
        }

        public int VertexOffset { get; set; }

        public int NumVertices { get; set; }

        public int IndexOffset { get; set; }

        public int NumPrimitives { get; set; }

        public IVertexBuffer VertexBuffer { get; set; }

        public IndexBuffer IndexBuffer { get; set; }

        public PrimitiveType PrimitiveType { get; set; }

        public int MaterialIndex { get; set; }

        public string Name { get; set; }

        public float ZOrder { get; set; }

        public bool DisableBatch { get; set; }

        public WaveEngine.Common.Math.BoundingBox? BoundingBox { get; set; }
    }

    /// <summary>A texture.</summary>
    public class Texture : IDisposable
    {
        public string AssetPath { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public void Dispose()
        {
        }
    }

    /// <summary>A two-dimensional texture.</summary>
    public class Texture2D : Texture
    {
        public byte[][][] Data { get; set; }

        public PixelFormat Format { get; set; }

        public int Levels { get; set; }

        public int Faces { get; set; }
    }

    /// <summary>The layout of a texture's pixels.</summary>
    public enum PixelFormat
    {
        R8G8B8A8,
        B8G8R8A8
    }

    /// <summary>How drawn pixels are blended with the target.</summary>
    public enum BlendMode
    {
        Opaque,
        AlphaBlend,
        Additive,
        NonPremultiplied
    }

    /// <summary>How texture coordinates outside 0..1 are sampled.</summary>
    public enum AddressMode
    {
        LinearWrap,
        LinearClamp,
        PointWrap,
        PointClamp,
        AnisotropicWrap,
        AnisotropicClamp
    }

    /// <summary>Which faces are culled.</summary>
    public enum CullMode
    {
        None,
        CW,
        CCW
    }

    /// <summary>How the depth buffer is used.</summary>
    public enum DepthMode
    {
        None,
        Write,
        Read,
        ReadWrite
    }

    /// <summary>How primitives are filled.</summary>
    public enum FillMode
    {
        Solid,
        Wireframe
    }

    /// <summary>The anisotropic filtering level.</summary>
    public enum AnisotropyLevel
    {
        Default,
        Anisotropic2,
        Anisotropic4,
        Anisotropic8,
        Anisotropic16
    }

    /// <summary>The state a render layer sets on the device.</summary>
    public class LayerRenderState
    {
        public BlendMode BlendMode { get; set; }

        public AddressMode SamplerMode { get; set; }

        public CullMode CullMode { get; set; }

        public DepthMode DepthMode { get; set; }

        public FillMode FillMode { get; set; }

        public AnisotropyLevel MaxAnisotropy { get; set; }
    }

    /// <summary>The viewport of the device.</summary>
    public struct Viewport
    {
        public float X, Y, Width, Height;
    }

    /// <summary>The render state of the device.</summary>
    public class RenderState
    {
        public Viewport Viewport { get; set; }
    }

    /// <summary>The textures loaded on the device.</summary>
    public class Textures
    {
        public void UploadTexture(Texture texture)
        {
        }

        public void DestroyTexture(Texture texture)
        {
        }
    }

    /// <summary>The graphics device.</summary>
    public class GraphicsDevice
    {
        public RenderState RenderState { get; } = new RenderState();

        public Textures Textures { get; } = new Textures();
    }
}

namespace WaveEngine.Common.Graphics.VertexFormats
{
    /// <summary>A vertex with a position and a colour.</summary>
    public struct VertexPositionColor
    {
        public static readonly VertexBufferFormat VertexFormat = new VertexBufferFormat(16);

        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    /// <summary>A vertex with a position, a normal and a texture coordinate.</summary>
    public struct VertexPositionNormalTexture
    {
        public static readonly VertexBufferFormat VertexFormat = new VertexBufferFormat(32);

        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TexCoord;

        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 texCoord)
        {
            Position = position;
            Normal = normal;
            TexCoord = texCoord;
        }
    }
}

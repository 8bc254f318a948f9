// Compile-only stand-in for WaveEngine (WaveEngine.Framework.Graphics, .Services, .Physics3D,
// WaveEngine.Components and .Materials): transforms, cameras, materials, the engine's services, colliders, mesh
// and material components and models. Transforms compute their world matrix; the rest holds state.
using System;
using System.Collections.Generic;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Framework.Graphics
{
    /// <summary>The base of an entity's model: its bounding box.</summary>
    public abstract class BaseModel : Component
    {
        public BoundingBox? BoundingBox { get; set; }

        /// <summary>Set when the bounding box was computed again; the reader clears it.</summary>
        public bool BoundingBoxRefreshed { get; set; }

        public WaveEngine.Components.Graphics3D.InternalStaticModel InternalModel { get; set; } = new WaveEngine.Components.Graphics3D.InternalStaticModel();
    }

    /// <summary>The position, rotation and scale of an entity.</summary>
    public class Transform3D : Component
    {
        public Vector3 Position { get; set; }

        public Vector3 LocalPosition { get => Position; set => Position = value; }

        public Vector3 Rotation { get; set; }

        public Vector3 LocalRotation { get => Rotation; set => Rotation = value; }

        public Vector3 Scale { get; set; } = Vector3.One;

        public Vector3 LocalScale { get => Scale; set => Scale = value; }

        public Quaternion Orientation
        {
            get => Quaternion.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z);
            set { }
        }

        public Quaternion LocalOrientation { get => Orientation; set => Orientation = value; }

        public Matrix WorldTransform => Matrix.CreateScale(Scale) * Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) * Matrix.CreateTranslation(Position);

        public Matrix LocalTransform => WorldTransform;
    }

    /// <summary>A camera.</summary>
    public abstract class Camera : Component
    {
        public Vector3 Position { get; set; }

        public Vector3 LookAt { get; set; }

        public Vector3 UpVector { get; set; } = Vector3.Up;

        public float NearPlane { get; set; } = 0.1f;

        public float FarPlane { get; set; } = 1000f;

        public Matrix View => Matrix.CreateLookAt(Position, LookAt, UpVector);

        public Matrix Projection { get; set; } = Matrix.Identity;

        public Color BackgroundColor { get; set; }

        public bool ClearFlags { get; set; }

        public Type LayerMask { get; set; }

        /// <summary>Turns a screen position (with depth in Z) into a world position.</summary>
        public Vector3 Unproject(ref Vector3 source)
        {
            Viewport viewport = Services.WaveServices.GraphicsDevice.RenderState.Viewport;
            Vector3 ndc = new Vector3((source.X - viewport.X) / viewport.Width * 2 - 1, -((source.Y - viewport.Y) / viewport.Height * 2 - 1), source.Z);
            return Vector3.Transform(ndc, Matrix.Invert(View * Projection));
        }

        public void Unproject(ref Vector3 source, out Vector3 result)
        {
            result = Unproject(ref source);
        }
    }

    /// <summary>A camera for a 3D scene.</summary>
    public class Camera3D : Camera
    {
        public float FieldOfView { get; set; } = MathHelper.PiOver4;

        public float AspectRatio { get; set; } = 1f;

        public Transform3D Transform { get; } = new Transform3D();
    }

    /// <summary>A shader technique of a material.</summary>
    public class ShaderTechnique
    {
        public ShaderTechnique(string name, string vertexShader, string pixelShader, VertexBufferFormat vertexFormat)
        {
            Name = name;
            VertexShader = vertexShader;
            PixelShader = pixelShader;
            VertexFormat = vertexFormat;
        }

        public string Name { get; }

        public string VertexShader { get; }

        public string PixelShader { get; }

        public VertexBufferFormat VertexFormat { get; }
    }

    /// <summary>A material: how a mesh is drawn, in which layer.</summary>
    public abstract class Material : IDisposable
    {
        protected Material(Type layerType)
        {
            LayerType = layerType;
        }

        public Type LayerType { get; set; }

        public abstract string CurrentTechnique { get; }

        protected void InitializeTechniques(ShaderTechnique[] techniques)
        {
        }

        public virtual void SetParameters(bool cached)
        {
        }

        public virtual void Initialize(Assets assets)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An entity's materials: the one its meshes are drawn with.</summary>
    public class MaterialsMap : Component
    {
        public MaterialsMap(Material defaultMaterial)
        {
            DefaultMaterial = defaultMaterial;
        }

        public Material DefaultMaterial { get; set; }
    }

    /// <summary>The engine's built-in render layers, as the layer types materials are drawn in.</summary>
    public static class DefaultLayers
    {
        public static readonly Type Opaque = typeof(OpaqueLayer);

        public static readonly Type Alpha = typeof(AlphaLayer);

        public static readonly Type Additive = typeof(AdditiveLayer);

        public static readonly Type GUI = typeof(GUILayer);

        public static readonly Type Debug = typeof(DebugLayer);

        public sealed class OpaqueLayer
        {
        }

        public sealed class AlphaLayer
        {
        }

        public sealed class AdditiveLayer
        {
        }

        public sealed class GUILayer
        {
        }

        public sealed class DebugLayer
        {
        }
    }
}

namespace WaveEngine.Framework.Services
{
    /// <summary>The input service: the current states of the input devices.</summary>
    public class Input
    {
        public MouseState MouseState { get; set; }

        public KeyboardState KeyboardState { get; set; }

        public GamePadState GamePadState { get; set; }
    }

    /// <summary>A set of scenes shown together.</summary>
    public class ScreenContext
    {
        public ScreenContext(params Scene[] scenes)
        {
            Scenes = scenes;
        }

        public IReadOnlyList<Scene> Scenes { get; }
    }

    /// <summary>Switches between screen contexts.</summary>
    public class ScreenContextManager
    {
        public ScreenContext CurrentContext { get; private set; }

        /// <summary>Raised for each scene of the context that is left.</summary>
        public event Action<Scene> OnDesactivatingScene;

        public void To(ScreenContext context, bool doDispose = true)
        {
            foreach (var scene in CurrentContext?.Scenes ?? new Scene[0])
            {
                OnDesactivatingScene?.Invoke(scene);
            }

            CurrentContext = context;
        }
    }

    /// <summary>The engine's services.</summary>
    public static class WaveServices
    {
        public static Input Input { get; } = new Input();

        public static GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice();

        public static ScreenContextManager ScreenContextManager { get; } = new ScreenContextManager();
    }
}

namespace WaveEngine.Framework.Physics3D
{
    /// <summary>A collision volume of an entity.</summary>
    public abstract class Collider3D : Component
    {
        public float? Intersects(ref Ray ray) => null;
    }

    /// <summary>A box-shaped collision volume.</summary>
    public class BoxCollider3D : Collider3D
    {
        public Vector3 Size { get; set; } = Vector3.One;

        public Vector3 Offset { get; set; }
    }
}

namespace WaveEngine.Components.Graphics3D
{
    /// <summary>An entity's mesh.</summary>
    public class MeshComponent : BaseModel
    {
        public Model Model { get; set; }

        /// <summary>The name of the mesh in its model.</summary>
        public string ModelMeshName { get; set; }

        /// <summary>The meshes of the model named <see cref="ModelMeshName"/>.</summary>
        public List<Mesh> MeshGroupByName => InternalModel?.Meshes;

        /// <summary>Tells the renderers that the mesh was built again.</summary>
        protected void ThrowRefreshEvent()
        {
        }
    }

    /// <summary>An entity's material.</summary>
    public class MaterialComponent : Component
    {
        public MaterialComponent()
        {
        }

        public MaterialComponent(Material material)
        {
            Material = material;
        }

        public Material Material { get; set; }

        /// <summary>The name of the model material this material stands for.</summary>
        public string AsignedTo { get; set; }
    }

    /// <summary>Draws an entity's mesh with its material.</summary>
    public class MeshRenderer : Drawable3D
    {
        public override void Draw(TimeSpan gameTime)
        {
        }
    }

    /// <summary>A model made of meshes.</summary>
    public class Model : BaseModel
    {
        public bool IsDirty { get; set; }

        public static Model CreateCube(float size = 1f) => new Model();

        public static Model CreatePlane(Vector3 normal = default, float size = 1f, float texCoordOffset = 0f) => new Model();
    }

    /// <summary>The meshes and bones of a model.</summary>
    public class InternalStaticModel
    {
        public List<object> Bones { get; } = new List<object>();

        public List<Mesh> Meshes { get; } = new List<Mesh>();

        public List<object> MeshBonePairs { get; } = new List<object>();

        /// <summary>The names of the model's materials, by material index.</summary>
        public List<string> Materials { get; } = new List<string>();

        public void Unload()
        {
        }

        public void FromPrimitive(GraphicsDevice device, Primitives.Geometric primitive)
        {
        }
    }
}

namespace WaveEngine.Components.Primitives
{
    /// <summary>Geometry built from vertices and indices.</summary>
    public abstract class Geometric
    {
        private readonly List<ushort> _indices = new List<ushort>();
        private readonly List<Vector3> _positions = new List<Vector3>();

        public int CurrentVertex => _positions.Count;

        /// <summary>The positions of the vertices added so far.</summary>
        public IReadOnlyList<Vector3> Positions => _positions;

        protected void AddIndex(int index)
        {
            _indices.Add((ushort)index);
        }

        protected void AddVertex(Vector3 position, Vector3 normal, Vector2 texCoord)
        {
            _positions.Add(position);
        }
    }
}

namespace WaveEngine.Materials
{
    /// <summary>The engine's standard material: a diffuse texture drawn in a layer.</summary>
    public class StandardMaterial : WaveEngine.Framework.Graphics.Material
    {
        public StandardMaterial(Type layerType) : base(layerType)
        {
        }

        public WaveEngine.Common.Graphics.Texture Diffuse { get; set; }

        public override string CurrentTechnique => null;
    }
}

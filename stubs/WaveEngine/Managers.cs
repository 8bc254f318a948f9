// Compile-only stand-in for WaveEngine (WaveEngine.Framework.Managers, WaveEngine.Framework.Graphics):
// the entity manager and the render manager of a scene, and render layers.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework;

namespace WaveEngine.Framework.Managers
{
    /// <summary>The entities of a scene.</summary>
    public class EntityManager
    {
        private readonly Scene _scene;
        private readonly List<Entity> _entities = new List<Entity>();

        public EntityManager(Scene scene)
        {
            _scene = scene;
        }

        public IEnumerable<Entity> EntityGraph => _entities;

        public IEnumerable<Entity> AllEntities => _entities;

        public int Count => _entities.Count;

        public void Add(Entity entity)
        {
            entity.Scene = _scene;
            _entities.Add(entity);
        }

        public void Add(params Entity[] entities)
        {
            foreach (Entity entity in entities)
            {
                Add(entity);
            }
        }

        public void Remove(Entity entity)
        {
            _entities.Remove(entity);
        }

        public void Remove(string name)
        {
            _entities.RemoveAll(e => e.Name == name);
        }

        public Entity Find(string name) => _entities.FirstOrDefault(e => e.Name == name);

        public Entity Find(string name, Entity parent) => parent?.FindChild(name) ?? Find(name);

        public void Clear()
        {
            _entities.Clear();
        }
    }
}

namespace WaveEngine.Framework.Graphics
{
    /// <summary>Draws the scene's drawables, layer by layer.</summary>
    public class RenderManager
    {
        private readonly Dictionary<Type, Layer> _layers = new Dictionary<Type, Layer>();

        public RenderManager(Scene scene)
        {
            Scene = scene;
        }

        public Scene Scene { get; }

        public Camera3D CurrentDrawingCamera3D { get; set; }

        public Camera3D ActiveCamera3D { get; set; }

        public bool DebugLines { get; set; }

        public LineBatch3D LineBatch3D { get; } = new LineBatch3D();

        public void RegisterLayerBefore(Layer layer, Type before)
        {
            _layers[layer.GetType()] = layer;
        }

        public void RegisterLayerAfter(Layer layer, Type after)
        {
            _layers[layer.GetType()] = layer;
        }

        public Layer FindLayer(Type type) => _layers.TryGetValue(type, out Layer layer) ? layer : null;

        public void DrawMesh(Mesh mesh, Material material, ref Matrix worldTransform, bool cached = false, object parameters = null)
        {
        }
    }

    /// <summary>A render layer: sets the device state for what it draws.</summary>
    public abstract class Layer
    {
        protected Layer(RenderManager renderManager)
        {
            RenderManager = renderManager;
        }

        public RenderManager RenderManager { get; }

        /// <summary>The device state the layer sets in SetDevice.</summary>
        protected LayerRenderState renderState = new LayerRenderState();

        protected GraphicsDevice GraphicsDevice => Services.WaveServices.GraphicsDevice;

        protected abstract void SetDevice();

        protected abstract void RestoreDevice();
    }

    /// <summary>Batches lines drawn in 3D.</summary>
    public class LineBatch3D
    {
        public void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public void DrawBoundingBox(BoundingBox box, Color color)
        {
        }
    }
}

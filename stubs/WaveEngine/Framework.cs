// Compile-only stand-in for WaveEngine's framework (WaveEngine.Framework): entities, components,
// behaviours, drawables, scenes and the game. The engine's loop, rendering and resource handling
// are not rebuilt; entities and components keep their structure so the callers' code holds together.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WaveEngine.Framework.Graphics;
using WaveEngine.Common;
using WaveEngine.Framework.Managers;

namespace WaveEngine.Framework
{
    /// <summary>Marks a component field to be filled with a component of the same entity.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RequiredComponentAttribute : Attribute
    {
        public RequiredComponentAttribute()
        {
        }

        public RequiredComponentAttribute(bool isExactType)
        {
            IsExactType = isExactType;
        }

        public bool IsExactType { get; }
    }

    /// <summary>The base of entities and components.</summary>
    public abstract class DisposableObject : IDisposable
    {
        public string Name { get; set; }

        public bool IsDisposed { get; protected set; }

        public bool IsInitialized { get; protected set; }

        protected virtual void DefaultValues()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>An object of a scene, made of components and child entities.</summary>
    public class Entity : DisposableObject, INotifyPropertyChanged
    {
        private readonly List<Component> _components = new List<Component>();
        private readonly List<Entity> _children = new List<Entity>();

        public Entity()
        {
        }

        public Entity(string name)
        {
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Scene Scene { get; internal set; }

        public Entity Parent { get; private set; }

        public IEnumerable<Entity> ChildEntities => _children;

        public IEnumerable<Component> Components => _components;

        public bool IsVisible { get; set; } = true;

        public bool IsActive { get; set; } = true;

        public bool IsStatic { get; set; }

        public bool IsFinalStatic => IsStatic && (Parent == null || Parent.IsFinalStatic);

        public object Tag { get; set; }

        public Entity AddComponent(Component component)
        {
            component.Owner = this;
            _components.Add(component);
            return this;
        }

        public Entity RemoveComponent(Component component)
        {
            _components.Remove(component);
            return this;
        }

        public Entity RemoveComponent<T>(bool isExactType = true) where T : Component
        {
            _components.RemoveAll(c => c is T);
            return this;
        }

        public Entity AddChild(Entity entity)
        {
            entity.Parent = this;
            entity.Scene = Scene;
            _children.Add(entity);
            return this;
        }

        public void RemoveChild(Entity entity)
        {
            _children.Remove(entity);
        }

        public Entity FindChild(string name) => _children.FirstOrDefault(e => e.Name == name);

        public T FindComponent<T>(bool isExactType = true) where T : Component =>
            (T)_components.FirstOrDefault(c => isExactType ? c.GetType() == typeof(T) : c is T);

        public T[] FindComponents<T>(bool isExactType = true) where T : Component =>
            _components.Where(c => isExactType ? c.GetType() == typeof(T) : c is T).Cast<T>().ToArray();

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>A part of an entity.</summary>
    public abstract class Component : DisposableObject
    {
        protected Component()
        {
        }

        protected Component(string name)
        {
            Name = name;
        }

        public Entity Owner { get; internal set; }

        public bool IsActive { get; set; } = true;

        protected Assets Assets => null;

        protected EntityManager EntityManager => Owner?.Scene?.EntityManager;

        protected RenderManager RenderManager => Owner?.Scene?.RenderManager;

        protected virtual void Initialize()
        {
        }

        protected virtual void ResolveDependencies()
        {
        }

        protected virtual void DeleteDependencies()
        {
        }
    }

    /// <summary>A component updated every frame.</summary>
    public abstract class Behavior : Component
    {
        protected Behavior()
        {
        }

        protected Behavior(string name) : base(name)
        {
        }

        protected abstract void Update(TimeSpan gameTime);
    }

    /// <summary>A component drawn every frame in 3D.</summary>
    public abstract class Drawable3D : Component
    {
        protected Drawable3D()
        {
        }

        protected Drawable3D(string name) : base(name)
        {
        }

        public abstract void Draw(TimeSpan gameTime);
    }

    /// <summary>The content of the assets folder.</summary>
    public class Assets
    {
        public T LoadAsset<T>(string path) where T : class => null;
    }

    /// <summary>A scene: its entities and its render manager.</summary>
    public abstract class Scene : IDisposable
    {
        protected Scene()
        {
            EntityManager = new EntityManager(this);
            RenderManager = new RenderManager(this);
        }

        public EntityManager EntityManager { get; }

        public RenderManager RenderManager { get; }

        public bool IsInitialized { get; private set; }

        public bool IsPaused { get; set; }

        public void Initialize(IApplication application)
        {
            CreateScene();
            IsInitialized = true;
        }

        protected abstract void CreateScene();

        protected virtual void Start()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>A game: the application's entry into the engine.</summary>
    public abstract class Game : IDisposable
    {
        public IApplication Application { get; private set; }

        public virtual void Initialize(IApplication application)
        {
            Application = application;
        }

        public virtual void UpdateFrame(TimeSpan elapsedTime)
        {
        }

        public virtual void DrawFrame(TimeSpan elapsedTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

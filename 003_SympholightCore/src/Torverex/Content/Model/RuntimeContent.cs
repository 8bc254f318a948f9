using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The runtime objects of the show's content. Factories registered per content object type
    /// make the runtime object of each design-time object as it is added (or when it is first
    /// asked for); changes of design-time values reach the runtime objects at once.
    /// </summary>
    public class RuntimeContent
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, ContentObjectFactory> _factories = new Dictionary<string, ContentObjectFactory>();
        private readonly List<ContentObjectType> _registeredTypes = new List<ContentObjectType>();
        private readonly Dictionary<Guid, RuntimeContentObject> _instances = new Dictionary<Guid, RuntimeContentObject>();
        private readonly List<RuntimeContentObject> _instanceOrder = new List<RuntimeContentObject>();

        public RuntimeContent(DesignTimeContent designTimeContent)
        {
            DesignTimeContent = designTimeContent;
            if (designTimeContent != null)
            {
                designTimeContent.PropertyChanged += OnDesignTimePropertyChanged;
                designTimeContent.ElementsChanged += OnDesignTimeElementsChanged;
            }
        }

        public DesignTimeContent DesignTimeContent { get; }

        public IEnumerable<ContentObjectType> RegisteredTypes
        {
            get
            {
                lock (_sync)
                {
                    return _registeredTypes.ToList();
                }
            }
        }

        public int Count
        {
            get
            {
                lock (_sync)
                {
                    return _instanceOrder.Count;
                }
            }
        }

        /// <summary>
        /// Raised when runtime objects come or go; Reset when all went.
        /// </summary>
        public event NotifyCollectionChangedEventHandler ContentChanged;

        /// <summary>
        /// Raised after a property of any runtime object took a new value.
        /// </summary>
        public event EventHandler<ValueEventArgs<RuntimeProperty>> PropertyChanged;

        public event EventHandler<ItemCollectionEventArgs<RuntimeContentObject>> CleanupFinished;

        /// <summary>
        /// Registers the factory of a content object type; a later factory for the same type
        /// replaces the earlier one.
        /// </summary>
        public void Register(ContentObjectFactory factory)
        {
            lock (_sync)
            {
                var type = factory.ManufacturedType;
                if (_factories.ContainsKey(type.Identifier))
                {
                    _registeredTypes.RemoveAll(t => t.Identifier == type.Identifier);
                }
                _factories[type.Identifier] = factory;
                _registeredTypes.Add(type);
            }
        }

        public ContentClass GetContentClass(string typeIdentifier)
        {
            lock (_sync)
            {
                ContentObjectFactory factory;
                return typeIdentifier != null && _factories.TryGetValue(typeIdentifier, out factory) ? factory.ManufacturedType.ContentClass : null;
            }
        }

        /// <summary>
        /// The registered types whose class is <paramref name="contentClass"/> or derives from it.
        /// </summary>
        public List<ContentObjectType> FindAll(ContentClass contentClass)
        {
            lock (_sync)
            {
                return _registeredTypes.Where(t => t.ContentClass.IsKindOf(contentClass)).ToList();
            }
        }

        public RuntimeContentObject GetInstance(Guid id)
        {
            return GetInstance(id, false);
        }

        /// <summary>
        /// The runtime object of the design-time object with <paramref name="id"/>. If it doesn't
        /// exist yet it is made when <paramref name="create"/> is true, else null is returned.
        /// </summary>
        public RuntimeContentObject GetInstance(Guid id, bool create)
        {
            lock (_sync)
            {
                RuntimeContentObject instance;
                if (_instances.TryGetValue(id, out instance))
                {
                    return instance;
                }
            }

            if (!create || DesignTimeContent == null)
            {
                return null;
            }

            var specification = DesignTimeContent.Find(id);
            return specification == null ? null : EnforceInstance(specification);
        }

        /// <summary>
        /// The runtime object of <paramref name="specification"/>, made by the type's factory if it
        /// doesn't exist yet. Null if no factory is registered for the type.
        /// </summary>
        public RuntimeContentObject EnforceInstance(DesignTimeContentObject specification)
        {
            if (specification == null)
            {
                return null;
            }

            RuntimeContentObject instance;
            ContentObjectFactory factory;
            lock (_sync)
            {
                if (_instances.TryGetValue(specification.ID, out instance))
                {
                    return instance;
                }
                if (!_factories.TryGetValue(specification.Type.Identifier, out factory))
                {
                    return null;
                }

                instance = factory.CreateInstance(this, specification.ID, specification);
                if (instance == null)
                {
                    return null;
                }
                // Added before initializing, so that references back to this object find it.
                _instances.Add(instance.ID, instance);
                _instanceOrder.Add(instance);
            }

            instance.Initialize(specification);
            ContentChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, instance));
            return instance;
        }

        public List<RuntimeContentObject> GetAllInstances()
        {
            return GetAllInstances(null);
        }

        /// <summary>
        /// All runtime objects, or those of a class and the classes derived from it.
        /// </summary>
        public List<RuntimeContentObject> GetAllInstances(ContentClass contentClass)
        {
            lock (_sync)
            {
                return _instanceOrder.Where(i => contentClass == null || i.Type.ContentClass.IsKindOf(contentClass)).ToList();
            }
        }

        /// <summary>
        /// The runtime object of the design-time object with this identifier, made if needed.
        /// </summary>
        public RuntimeContentObject GetObjectByIdentifier(string identifier)
        {
            lock (_sync)
            {
                var instance = _instanceOrder.FirstOrDefault(i => i.Identifier == identifier);
                if (instance != null)
                {
                    return instance;
                }
            }

            var specification = DesignTimeContent == null ? null : DesignTimeContent.GetObjectByIdentifier(identifier);
            return specification == null ? null : EnforceInstance(specification);
        }

        /// <summary>
        /// Removes the runtime objects whose design-time object left the design-time content.
        /// </summary>
        public void Cleanup()
        {
            List<RuntimeContentObject> removed;
            lock (_sync)
            {
                removed = _instanceOrder.Where(i => DesignTimeContent == null || DesignTimeContent.Find(i.ID) == null).ToList();
                foreach (var instance in removed)
                {
                    _instances.Remove(instance.ID);
                    _instanceOrder.Remove(instance);
                }
            }

            foreach (var instance in removed)
            {
                instance.Destroy();
                ContentChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, instance));
            }
            CleanupFinished?.Invoke(this, new ItemCollectionEventArgs<RuntimeContentObject>(removed));
        }

        /// <summary>
        /// Removes one runtime object (e.g. a renderer's private copy of an effect) and destroys
        /// it; an object of another content, or one already removed, is left as it is.
        /// </summary>
        public void Remove(RuntimeContentObject instance)
        {
            lock (_sync)
            {
                if (instance == null || !_instances.TryGetValue(instance.ID, out var known) || !ReferenceEquals(known, instance))
                {
                    return;
                }

                _instances.Remove(instance.ID);
                _instanceOrder.Remove(instance);
            }

            instance.Destroy();
            ContentChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, instance));
        }

        /// <summary>
        /// Removes all runtime objects; the registered factories stay.
        /// </summary>
        public void Clear()
        {
            List<RuntimeContentObject> removed;
            lock (_sync)
            {
                removed = _instanceOrder.ToList();
                _instances.Clear();
                _instanceOrder.Clear();
            }

            foreach (var instance in removed)
            {
                instance.Destroy();
            }
            ContentChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes all runtime objects and all registered factories.
        /// </summary>
        public void Reset()
        {
            Clear();
            lock (_sync)
            {
                _factories.Clear();
                _registeredTypes.Clear();
            }
        }

        internal void OnPropertyChanged(RuntimeProperty property)
        {
            PropertyChanged?.Invoke(this, new ValueEventArgs<RuntimeProperty>(property));
        }

        private void OnDesignTimeElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (var specification in e.NewItems.OfType<DesignTimeContentObject>())
                {
                    EnforceInstance(specification);
                }
            }
        }

        private void OnDesignTimePropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            RuntimeContentObject instance;
            lock (_sync)
            {
                if (!_instances.TryGetValue(e.Property.OwnerObject.ID, out instance))
                {
                    return;
                }
            }

            var property = instance.FindPropertyByIdentifier(e.Property.Description.Identifier);
            if (property != null && property.Description.IsDesignTimeProperty)
            {
                property.AssignDesignTimeValue(e.Property.Value, true);
            }
        }
    }
}

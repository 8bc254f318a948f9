using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The content of a show as it is edited and stored: all design-time content objects.
    /// </summary>
    public partial class DesignTimeContent : IEditableModel
    {
        private readonly List<DesignTimeContentObject> _elements = new List<DesignTimeContentObject>();
        private readonly Dictionary<Guid, DesignTimeContentObject> _elementsById = new Dictionary<Guid, DesignTimeContentObject>();
        private readonly List<DesignTimeContentObjectInitializer> _initializers = new List<DesignTimeContentObjectInitializer>();
        private readonly UniqueNameComponent _uniqueNameComponent = new UniqueNameComponent();
        private bool _isDirty;

        public DesignTimeContent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IEnumerable<DesignTimeContentObject> Elements
        {
            get { return _elements.AsReadOnly(); }
        }

        /// <summary>
        /// Names reserved for objects that are created later (ActionPad controls); unique
        /// identifiers don't take them.
        /// </summary>
        public UniqueNameComponent UniqueNameComponent
        {
            get { return _uniqueNameComponent; }
        }

        public event NotifyCollectionChangedEventHandler ElementsChanged;

        public event EventHandler<DesignTimePropertyEventArgs> PropertyChanging;

        public event EventHandler<DesignTimePropertyEventArgs> PropertyChanged;

        /// <summary>
        /// Raised when a property of one of the objects is hidden from editors or shown again.
        /// </summary>
        public event EventHandler<DesignTimePropertyEventArgs> IsPropertyHiddenChanged;

        #region IEditableModel

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    IsDirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public long LastChange { get; set; }

        public bool ModifiedDuringLoad { get; set; }

        public event EventHandler IsDirtyChanged;

        public void Reset()
        {
            Clear();
            IsDirty = false;
            ModifiedDuringLoad = false;
        }

        public void Clear()
        {
            _elements.Clear();
            _elementsById.Clear();
            _uniqueNameComponent.Clear();
            ElementsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        public void RegisterInitializer(DesignTimeContentObjectInitializer initializer)
        {
            _initializers.Add(initializer);
        }

        /// <summary>
        /// Creates a new object with a new ID and an identifier unique in this content.
        /// </summary>
        public DesignTimeContentObject CreateObject(ContentObjectType type)
        {
            var contentObject = AddObject(type, Guid.NewGuid(), false);
            if (string.IsNullOrEmpty(contentObject.GetPropertyValue(BaseContentClass.PropertyIdentifier)))
            {
                contentObject.SetPropertyValue(BaseContentClass.PropertyIdentifier, GetUniqueIdentifier(type, type.Identifier));
            }
            foreach (var initializer in _initializers.Where(i => i.AppliesTo(contentObject)))
            {
                initializer.Initialize(contentObject);
            }
            return contentObject;
        }

        /// <summary>
        /// Creates an object with a given ID, as when a show is loaded; its values come from the file.
        /// </summary>
        public DesignTimeContentObject CreateObject(ContentObjectType type, Guid id)
        {
            return AddObject(type, id, true);
        }

        public DesignTimeContentObject Find(Guid id)
        {
            DesignTimeContentObject contentObject;
            return _elementsById.TryGetValue(id, out contentObject) ? contentObject : null;
        }

        public DesignTimeContentObject GetObjectById(Guid id)
        {
            return Find(id);
        }

        public DesignTimeContentObject GetObjectByIdentifier(string identifier)
        {
            return _elements.FirstOrDefault(e => e.GetPropertyValue(BaseContentClass.PropertyIdentifier) == identifier);
        }

        public ReadOnlyCollection<DesignTimeContentObject> GetElementsByClass(ContentClass contentClass)
        {
            return _elements.Where(e => e.Type.ContentClass.IsKindOf(contentClass)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns <paramref name="identifier"/> if no object and no reserved name has it, else
        /// the identifier followed by the first free number from 1 on.
        /// </summary>
        public string GetUniqueIdentifier(ContentObjectType type, string identifier)
        {
            var used = new HashSet<string>(_elements.Select(e => e.GetPropertyValue(BaseContentClass.PropertyIdentifier)).Where(i => i != null));
            string candidate = identifier;
            for (int number = 1; used.Contains(candidate) || _uniqueNameComponent.Contains(candidate); number++)
            {
                candidate = identifier + number.ToString(CultureInfo.InvariantCulture);
            }
            return candidate;
        }

        /// <summary>
        /// A free identifier for a copy of <paramref name="contentObject"/>, made from
        /// <paramref name="identifier"/>.
        /// </summary>
        public string GetUniqueId(DesignTimeContentObject contentObject, string identifier)
        {
            return GetUniqueIdentifier(contentObject.Type, identifier);
        }

        /// <summary>
        /// Removes an object at once, whatever its references.
        /// </summary>
        public void Remove(DesignTimeContentObject contentObject)
        {
            if (contentObject == null || !_elementsById.Remove(contentObject.ID))
            {
                return;
            }

            int index = _elements.IndexOf(contentObject);
            _elements.RemoveAt(index);
            ReleaseReferencedObjects(contentObject);
            IsDirty = true;
            ElementsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, contentObject, index));
        }

        /// <summary>
        /// Removes the objects released to no reference, and with them the references they held,
        /// until no released object is left.
        /// </summary>
        public void Cleanup()
        {
            List<DesignTimeContentObject> released;
            while ((released = _elements.Where(e => e.IsReleased).ToList()).Count > 0)
            {
                foreach (var contentObject in released)
                {
                    Remove(contentObject);
                }
            }
        }

        internal void OnPropertyChanging(DesignTimeProperty property)
        {
            PropertyChanging?.Invoke(this, new DesignTimePropertyEventArgs(property));
        }

        internal void OnIsPropertyHiddenChanged(DesignTimeProperty property)
        {
            IsPropertyHiddenChanged?.Invoke(this, new DesignTimePropertyEventArgs(property));
        }

        internal void OnPropertyChanged(DesignTimeProperty property)
        {
            IsDirty = true;
            LastChange = DateTime.UtcNow.Ticks / 10;
            EditableModelCommon.LastChange = LastChange;
            PropertyChanged?.Invoke(this, new DesignTimePropertyEventArgs(property));
        }

        private DesignTimeContentObject AddObject(ContentObjectType type, Guid id, bool loading)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (_elementsById.ContainsKey(id))
            {
                throw new ArgumentException("The content already holds an object with ID " + id + ".");
            }

            var contentObject = new DesignTimeContentObject(this, type, id);
            _elements.Add(contentObject);
            _elementsById.Add(id, contentObject);
            if (!loading)
            {
                IsDirty = true;
            }
            ElementsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, contentObject, _elements.Count - 1));
            return contentObject;
        }

        /// <summary>
        /// The first object that holds <paramref name="child"/> in one of its object reference
        /// properties (a cue's sequence, for example); null when no object refers to it.
        /// </summary>
        public DesignTimeContentObject GetFirstParentObject(DesignTimeContentObject child)
        {
            return _elements.FirstOrDefault(element => element.Properties.Any(property =>
                (property as ObjectRefDesignTimeProperty)?.Value == child ||
                ((property as ObjectRefCollectionDesignTimeProperty)?.Value?.Contains(child) ?? false)));
        }

        private static void ReleaseReferencedObjects(DesignTimeContentObject contentObject)
        {
            foreach (var property in contentObject.Properties)
            {
                var reference = property as ObjectRefDesignTimeProperty;
                if (reference != null && reference.Value != null)
                {
                    reference.Value.Release();
                }
                var collection = property as ObjectRefCollectionDesignTimeProperty;
                if (collection != null && collection.Value != null)
                {
                    foreach (var item in collection.Value.Where(item => item != null))
                    {
                        item.Release();
                    }
                }
            }
        }
    }
}

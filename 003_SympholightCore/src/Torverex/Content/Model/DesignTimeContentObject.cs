using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A content object as the show file and the editor see it: an ID, a type and one value per
    /// property of the type's class. Objects count the references to them; an object released to
    /// no reference is removed by <see cref="DesignTimeContent.Cleanup"/>.
    /// </summary>
    public class DesignTimeContentObject
    {
        private readonly ReadOnlyCollection<DesignTimeProperty> _properties;
        private readonly Dictionary<string, DesignTimeProperty> _propertiesByIdentifier = new Dictionary<string, DesignTimeProperty>();
        private int _referenceCount;

        internal DesignTimeContentObject(DesignTimeContent owner, ContentObjectType type, Guid id)
        {
            Owner = owner;
            Type = type;
            ID = id;

            var properties = new List<DesignTimeProperty>();
            foreach (var descriptor in type.ContentClass.InheritedProperties)
            {
                var property = descriptor.CreateDesignTimeInstance(this);
                properties.Add(property);
                _propertiesByIdentifier[descriptor.Identifier] = property;
            }
            _properties = properties.AsReadOnly();
        }

        public DesignTimeContent Owner { get; private set; }

        public Guid ID { get; }

        public ContentObjectType Type { get; }

        public IList<DesignTimeProperty> Properties
        {
            get { return _properties; }
        }

        public int ReferenceCount
        {
            get { return _referenceCount; }
        }

        /// <summary>
        /// True once the object was released to no reference; Cleanup then removes it.
        /// </summary>
        public bool IsReleased { get; internal set; }

        public DesignTimeProperty FindPropertyByIdentifier(string identifier)
        {
            DesignTimeProperty property;
            return identifier != null && _propertiesByIdentifier.TryGetValue(identifier, out property) ? property : null;
        }

        public DesignTimeProperty FindPropertyByIdentifier(ContentObjectPropertyDescriptor descriptor)
        {
            return GetProperty(descriptor);
        }

        public DesignTimeProperty GetProperty(ContentObjectPropertyDescriptor descriptor)
        {
            return _properties.FirstOrDefault(p => p.Description == descriptor) ?? FindPropertyByIdentifier(descriptor.Identifier);
        }

        /// <summary>
        /// The object's property of the descriptor, or null when it has none.
        /// </summary>
        public DesignTimeProperty<TDesignTimeValueType> GetProperty<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor)
        {
            return GetProperty((ContentObjectPropertyDescriptor)descriptor) as DesignTimeProperty<TDesignTimeValueType>;
        }

        public TDesignTimeValueType GetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor)
        {
            var property = GetProperty(descriptor) as DesignTimeProperty<TDesignTimeValueType>;
            if (property == null)
            {
                throw new ArgumentException("The object of type " + Type.Identifier + " has no property " + descriptor.Identifier + ".");
            }
            return property.Value;
        }

        public void SetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value)
        {
            var property = GetProperty(descriptor) as DesignTimeProperty<TDesignTimeValueType>;
            if (property == null)
            {
                throw new ArgumentException("The object of type " + Type.Identifier + " has no property " + descriptor.Identifier + ".");
            }
            property.Value = value;
        }

        /// <summary>
        /// True while something (a sequence, an editor, an undo step) holds a reference.
        /// </summary>
        public bool HasExternalReferences
        {
            get { return _referenceCount > 0; }
        }

        /// <summary>
        /// This object and every object it refers to, directly or through others, by its object
        /// and object-list properties.
        /// </summary>
        public HashSet<DesignTimeContentObject> GetReachableObjects()
        {
            var reached = new HashSet<DesignTimeContentObject>();
            var pending = new Stack<DesignTimeContentObject>();
            pending.Push(this);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current == null || !reached.Add(current))
                {
                    continue;
                }
                foreach (var property in current.Properties)
                {
                    if (property.Value is DesignTimeContentObject referenced)
                    {
                        pending.Push(referenced);
                    }
                    else if (property.Value is CollectionPropertyValue<DesignTimeContentObject> list)
                    {
                        foreach (var element in list)
                        {
                            pending.Push(element);
                        }
                    }
                }
            }
            return reached;
        }

        /// <summary>
        /// The render effect this object is or holds: the one render effect among its object
        /// properties, else the one found in the transform effects it holds; null when there is
        /// none or more than one.
        /// </summary>
        public DesignTimeContentObject GetNestedRenderEffect()
        {
            if (Type.ContentClass.IsKindOf(RenderEffect.Class))
            {
                return this;
            }
            var found = NestedObjects(RenderEffect.Class).ToList();
            if (found.Count == 0)
            {
                found = NestedObjects(TransformEffect.Class).Select(t => t.GetNestedRenderEffect()).Where(e => e != null).ToList();
            }
            return found.Count == 1 ? found[0] : null;
        }

        /// <summary>
        /// The first object of <paramref name="contentClass"/> among this object's object
        /// properties, else the first found in the transform effects it holds; null if none.
        /// </summary>
        public DesignTimeContentObject GetNestedEffect(ContentClass contentClass)
        {
            return NestedObjects(contentClass).FirstOrDefault()
                ?? NestedObjects(TransformEffect.Class).Select(t => t.GetNestedEffect(contentClass)).FirstOrDefault(e => e != null);
        }

        private IEnumerable<DesignTimeContentObject> NestedObjects(ContentClass contentClass)
        {
            return Properties.Select(p => p.Value as DesignTimeContentObject).Where(o => o != null && o.Type.ContentClass.IsKindOf(contentClass));
        }

        public void AddReference()
        {
            _referenceCount++;
            IsReleased = false;
        }

        public void Release()
        {
            if (_referenceCount > 0)
            {
                _referenceCount--;
            }
            if (_referenceCount == 0)
            {
                IsReleased = true;
            }
        }

        /// <summary>
        /// A new object of this type in the same content with this object's values; the objects it
        /// refers to are shared with this object, not cloned (a changed list replaces the value).
        /// </summary>
        public DesignTimeContentObject ShallowClone()
        {
            var clone = Owner.CreateObject(Type);
            for (int i = 0; i < Properties.Count; i++)
            {
                clone.Properties[i].Value = Properties[i].Value;
            }
            return clone;
        }

        public override string ToString()
        {
            return Type.Identifier + " " + ID;
        }
    }
}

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
        public bool IsReleased { get; private set; }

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
        /// Follows the effects this object plays or wraps (a sequence item's effect, a blended
        /// effect's effect, and on) and gives the first of kind <paramref name="contentClass"/>;
        /// null when the chain has none.
        /// </summary>
        public DesignTimeContentObject GetNestedEffect(ContentClass contentClass)
        {
            var visited = new HashSet<DesignTimeContentObject> { this };
            var current = this;
            while (true)
            {
                var next = current.Properties.Select(p => p.Value as DesignTimeContentObject)
                    .FirstOrDefault(v => v != null && v.Type.ContentClass.IsKindOf(Effect.Class));
                if (next == null || !visited.Add(next))
                {
                    return null;
                }
                if (next.Type.ContentClass.IsKindOf(contentClass))
                {
                    return next;
                }
                current = next;
            }
        }

        /// <summary>
        /// The effect that renders, nested in this object (see <see cref="GetNestedEffect"/>).
        /// </summary>
        public DesignTimeContentObject GetNestedRenderEffect()
        {
            return GetNestedEffect(RenderEffect.Class);
        }

        internal void MarkReleased()
        {
            IsReleased = true;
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

using System.Collections.Generic;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A property type whose value is a list of values that are the same at design time and at
    /// runtime. The list is stored one text per element, each as <see cref="ValueTypePropertyType{T}"/>
    /// stores a single value.
    /// </summary>
    public class CollectionPropertyType<T> : ContentObjectPropertyType<CollectionPropertyValue<T>, CollectionPropertyValue<T>>
    {
        private readonly ValueTypePropertyType<T> _elementType;

        public CollectionPropertyType(string name)
            : this(name, new ValueTypePropertyType<T>(name))
        {
        }

        /// <summary>
        /// A list whose elements are stored as <paramref name="elementType"/> stores a value.
        /// </summary>
        public CollectionPropertyType(string name, ValueTypePropertyType<T> elementType)
            : base(name)
        {
            _elementType = elementType;
        }

        public override CollectionPropertyValue<T> ToRuntimeValue(CollectionPropertyValue<T> value, RuntimeContent content)
        {
            return value;
        }

        public override bool SaveValue(CollectionPropertyValue<T> value, IPersistentContentObjectProperty target)
        {
            target.Values = value == null ? null : value.Select(_elementType.Format).ToList();
            return true;
        }

        public override bool LoadValue(IPersistentContentObjectProperty source, out CollectionPropertyValue<T> value, out bool pending)
        {
            pending = false;
            value = null;
            if (source.Values == null)
            {
                return true;
            }

            var items = new List<T>(source.Values.Count);
            foreach (var text in source.Values)
            {
                T item;
                if (!_elementType.TryParse(text, out item))
                {
                    return false;
                }
                items.Add(item);
            }
            value = new CollectionPropertyValue<T>(items);
            return true;
        }

        internal override DesignTimeProperty CreateDesignTimeInstance(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            return new CollectionDesignTimePropertyBase<T>(owner, description);
        }
    }
}

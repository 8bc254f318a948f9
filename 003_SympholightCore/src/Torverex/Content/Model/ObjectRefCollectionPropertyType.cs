using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The type of a property that holds an ordered list of content objects of a given class.
    /// The file holds the objects' IDs in <see cref="IPersistentContentObjectProperty.Values"/>.
    /// </summary>
    public class ObjectRefCollectionPropertyType : ContentObjectPropertyType<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>
    {
        public ObjectRefCollectionPropertyType(ContentClass contentClass)
            : base(contentClass == null ? "ObjectRefCollection" : contentClass.Identifier + "Collection")
        {
            ContentClass = contentClass;
        }

        public ContentClass ContentClass { get; }

        public override IList<RuntimeContentObject> ToRuntimeValue(CollectionPropertyValue<DesignTimeContentObject> value, RuntimeContent content)
        {
            if (value == null || content == null)
            {
                return null;
            }
            return value.Select(item => item == null ? null : content.EnforceInstance(item)).ToList().AsReadOnly();
        }

        public override bool SaveValue(CollectionPropertyValue<DesignTimeContentObject> value, IPersistentContentObjectProperty target)
        {
            target.Value = null;
            target.Values = value == null ? null : value.Select(item => item == null ? string.Empty : item.ID.ToString("D", CultureInfo.InvariantCulture)).ToList();
            return true;
        }

        public override bool LoadValue(IPersistentContentObjectProperty source, out CollectionPropertyValue<DesignTimeContentObject> value, out bool pending)
        {
            value = null;
            pending = source.Values != null && source.Values.Count > 0;
            return true;
        }

        public override bool ResolveValue(IPersistentContentObjectProperty source, DesignTimeContent content, out CollectionPropertyValue<DesignTimeContentObject> value)
        {
            value = null;
            if (source.Values == null)
            {
                return true;
            }

            var items = new List<DesignTimeContentObject>(source.Values.Count);
            foreach (var text in source.Values)
            {
                Guid id;
                if (string.IsNullOrEmpty(text))
                {
                    items.Add(null);
                    continue;
                }
                if (!Guid.TryParse(text, out id))
                {
                    return false;
                }
                var item = content.Find(id);
                if (item == null)
                {
                    return false;
                }
                items.Add(item);
            }
            value = new CollectionPropertyValue<DesignTimeContentObject>(items);
            return true;
        }

        public override bool AreEqual(CollectionPropertyValue<DesignTimeContentObject> left, CollectionPropertyValue<DesignTimeContentObject> right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            return left.SequenceEqual(right);
        }

        internal override void OnValueReplaced(CollectionPropertyValue<DesignTimeContentObject> oldValue, CollectionPropertyValue<DesignTimeContentObject> newValue)
        {
            if (newValue != null)
            {
                foreach (var item in newValue.Where(item => item != null))
                {
                    item.AddReference();
                }
            }
            if (oldValue != null)
            {
                foreach (var item in oldValue.Where(item => item != null))
                {
                    item.Release();
                }
            }
        }

        internal override DesignTimeProperty CreateDesignTimeInstance(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            return new ObjectRefCollectionDesignTimeProperty(owner, description);
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A design-time property holding an ordered list of values. The list itself can't be
    /// changed; a new list replaces it.
    /// </summary>
    public class CollectionDesignTimePropertyBase<T> : DesignTimeProperty<CollectionPropertyValue<T>>
    {
        public CollectionDesignTimePropertyBase(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
            : base(owner, description)
        {
        }

        /// <summary>
        /// Replaces the list by a copy of <paramref name="items"/>.
        /// </summary>
        public void ReplaceCollection(IEnumerable<T> items)
        {
            Value = items == null ? null : new CollectionPropertyValue<T>(items);
        }

        public void AddCollectionValue(T item)
        {
            ReplaceCollection(Items().Concat(new[] { item }));
        }

        /// <summary>
        /// Puts <paramref name="item"/> at <paramref name="index"/>; the values from there on move
        /// one place back.
        /// </summary>
        public void InsertCollectionValue(int index, T item)
        {
            var items = Items().ToList();
            items.Insert(index, item);
            ReplaceCollection(items);
        }

        /// <summary>
        /// Takes the first value equal to <paramref name="item"/> out of the list, if there is one.
        /// </summary>
        public void RemoveCollectionValue(T item)
        {
            var items = Items().ToList();
            if (items.Remove(item))
                ReplaceCollection(items);
        }

        /// <summary>
        /// Puts <paramref name="item"/> in the place of the value at <paramref name="index"/>.
        /// </summary>
        public void ReplaceCollectionValue(int index, T item)
        {
            var items = Items().ToList();
            items[index] = item;
            ReplaceCollection(items);
        }

        public void RemoveCollectionValueAt(int index)
        {
            var items = Items().ToList();
            items.RemoveAt(index);
            ReplaceCollection(items);
        }

        private IEnumerable<T> Items()
        {
            return Value ?? Enumerable.Empty<T>();
        }
    }
}

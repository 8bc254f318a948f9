using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A list of values held by one property; instances don't change, a new list replaces the old.
    /// </summary>
    [Serializable]
    public sealed class CollectionPropertyValue<T> : IReadOnlyList<T>, IEquatable<CollectionPropertyValue<T>>
    {
        private readonly T[] _items;

        public CollectionPropertyValue()
            : this(null)
        {
        }

        public CollectionPropertyValue(IEnumerable<T> items)
        {
            _items = items == null ? new T[0] : items.ToArray();
        }

        public CollectionPropertyValue(params T[] items)
            : this((IEnumerable<T>)items)
        {
        }

        /// <summary>
        /// A new list holding this one's values and then <paramref name="item"/>; this list stays
        /// as it is.
        /// </summary>
        public CollectionPropertyValue<T> Add(T item)
        {
            return new CollectionPropertyValue<T>(_items.Concat(new[] { item }));
        }

        /// <summary>
        /// A new list without the first value equal to <paramref name="item"/> (the same values
        /// when there is none); this list stays as it is.
        /// </summary>
        public CollectionPropertyValue<T> Remove(T item)
        {
            var list = _items.ToList();
            list.Remove(item);
            return new CollectionPropertyValue<T>(list);
        }

        /// <summary>
        /// A new list with <paramref name="item"/> at <paramref name="index"/> (0 to Count); this
        /// list stays as it is.
        /// </summary>
        public CollectionPropertyValue<T> Insert(int index, T item)
        {
            var list = _items.ToList();
            list.Insert(index, item);
            return new CollectionPropertyValue<T>(list);
        }

        /// <summary>
        /// The position of the first value equal to <paramref name="item"/>, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            return Array.IndexOf(_items, item);
        }

        public IList<T> Elements
        {
            get { return Array.AsReadOnly(_items); }
        }

        public int Count
        {
            get { return _items.Length; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Equals(CollectionPropertyValue<T> other)
        {
            return !ReferenceEquals(other, null) && _items.SequenceEqual(other._items);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CollectionPropertyValue<T>);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                foreach (var item in _items)
                {
                    hash = hash * 31 + (item == null ? 0 : item.GetHashCode());
                }
                return hash;
            }
        }
    }
}

using System.Collections;
using System.Collections.Generic;

namespace Torverex.Base.Collections
{
	/// <summary>
	/// An array that callers can read but not change: the items given at construction, by index.
	/// </summary>
	public sealed class ReadOnlyArray<T> : IEnumerable<T>
	{
		private readonly T[] _items;

		public ReadOnlyArray(T[] items)
		{
			_items = items ?? new T[0];
		}

		public int Length => _items.Length;

		public T this[int index] => _items[index];

		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>) _items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

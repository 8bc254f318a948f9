using System;
using System.Collections.Generic;

namespace Torverex.Base.Collections.PriorityList
{
    /// <summary>
    /// Values ordered by their priority, the smallest first (equal priorities keep the order
    /// they were added in); a key is held once, adding it again replaces its entry.
    /// </summary>
    public class PriorityList<TKey, TPriority, TValue>
        where TPriority : IComparable<TPriority>
    {
        private readonly List<Entry> entries = new List<Entry>();

        public int Count => this.entries.Count;

        public void Add(TPriority priority, TKey key, TValue value)
        {
            this.entries.RemoveAll(e => EqualityComparer<TKey>.Default.Equals(e.Key, key));
            int index = this.entries.FindIndex(e => e.Priority.CompareTo(priority) > 0);
            var entry = new Entry { Priority = priority, Key = key, Value = value };
            if (index < 0)
            {
                this.entries.Add(entry);
            }
            else
            {
                this.entries.Insert(index, entry);
            }
        }

        public TValue GetValueAt(int index)
        {
            return this.entries[index].Value;
        }

        public void Clear()
        {
            this.entries.Clear();
        }

        private struct Entry
        {
            public TPriority Priority;
            public TKey Key;
            public TValue Value;
        }
    }
}

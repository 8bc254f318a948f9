// Stand-in for the product's renderer (Torverex.OldRenderEngine): a repository of the new
// engine's data store, kept in memory; the distributed store itself is not part of this tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.KeyValueStore;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// The entries of one kind of the new engine's data store, by id.
    /// </summary>
    public abstract class Repository<T> : IStoredRepository where T : class
    {
        private readonly Dictionary<Guid, T> _entries = new Dictionary<Guid, T>();

        public int Count
        {
            get { lock (_entries) { return _entries.Count; } }
        }

        public IReadOnlyList<T> Entries
        {
            get { lock (_entries) { return _entries.Values.ToArray(); } }
        }

        /// <summary>
        /// Adds or replaces the entry of <paramref name="id"/>.
        /// </summary>
        public void Set(Guid id, T entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException(nameof(entry));
            }
            lock (_entries)
            {
                _entries[id] = entry;
            }
        }

        public bool Remove(Guid id)
        {
            lock (_entries)
            {
                return _entries.Remove(id);
            }
        }

        public T Get(Guid id)
        {
            lock (_entries)
            {
                T entry;
                return _entries.TryGetValue(id, out entry) ? entry : null;
            }
        }

        /// <summary>
        /// The store's accessor takes no entries in this tree (the distributed store is not part
        /// of it), so there is nothing to write.
        /// </summary>
        public void ReportAll(IStoredRepositoryAccessor accessor)
        {
            if (accessor == null)
            {
                throw new ArgumentNullException(nameof(accessor));
            }
        }
    }
}

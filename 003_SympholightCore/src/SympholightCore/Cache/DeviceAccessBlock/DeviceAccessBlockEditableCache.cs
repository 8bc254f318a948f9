/*
 * Keeps, per Guid key, a map of value names to string values, and converts it to and from the
 * persistent form, which stores names and values as two lists paired by index. Loading merges
 * elements from every instance of the matching type into the existing entries instead of replacing
 * them. UpdateDataCacheElement only marks the cache dirty, while RemoveDataCacheElement and
 * OnClear write to disk at once through WriteToDisk. SaveToPersistentCache builds a single
 * instance and clears IsDirty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SympholightCore.Cache.DeviceAccessBlock
{
    public class DeviceAccessBlockEditableCache : EditableCache
    {
        /// <summary>
        /// The outer dictionary is a plain Dictionary, while each inner name-to-value map is a
        /// ConcurrentDictionary.
        /// </summary>
        private readonly Dictionary<Guid, ConcurrentDictionary<string, string>> entries = new Dictionary<Guid, ConcurrentDictionary<string, string>>();

        public DeviceAccessBlockEditableCache(CacheManager cacheManager, string cacheIdentifier) : base(cacheManager, cacheIdentifier)
        {
            // Stamped on both the saved cache and its instance, and reported by
            // GetPersistentCacheVersion.
            CacheVersion = 1;
        }

        public override Type GetPersistentCacheType()
        {
            return typeof(DeviceAccessBlockPersistentCacheInstance);
        }

        public override int GetPersistentCacheVersion()
        {
            return CacheVersion;
        }

        public override bool LoadFromPersistentCache(PersistentCache persistentCache)
        {
            for (int i = 0; i < persistentCache.CacheInstances.Count; i++)
            {
                // Instances of other types in the same persistent cache are skipped.
                if (persistentCache.CacheInstances[i] is DeviceAccessBlockPersistentCacheInstance deviceAccessBlockPersistentCacheInstance)
                {
                    for (int j = 0; j < deviceAccessBlockPersistentCacheInstance.PersistentCacheDataCacheElements.Count; j++)
                    {
                        DeviceAccessBlockPersistentCacheElement deviceAccessBlockPersistentCacheElement = deviceAccessBlockPersistentCacheInstance.PersistentCacheDataCacheElements[j];
                        // Elements with a missing list or lists of unequal length are dropped
                        // whole; three names with two values loads nothing for that key.
                        if (deviceAccessBlockPersistentCacheElement.ValueNames != null && deviceAccessBlockPersistentCacheElement.Values != null && deviceAccessBlockPersistentCacheElement.ValueNames.Count == deviceAccessBlockPersistentCacheElement.Values.Count)
                        {
                            ConcurrentDictionary<string, string> concurrentDictionary = new ConcurrentDictionary<string, string>();
                            for (int k = 0; k < deviceAccessBlockPersistentCacheElement.Values.Count; k++)
                            {
                                // The indexer overwrites, so a repeated name keeps its last value:
                                // names [a, a] with values [1, 2] yields a = 2.
                                concurrentDictionary[deviceAccessBlockPersistentCacheElement.ValueNames[k]] = deviceAccessBlockPersistentCacheElement.Values[k];
                            }
                            // A later element with the same key replaces the map loaded for an
                            // earlier one, and keys absent from the file keep their current
                            // entries.
                            entries[deviceAccessBlockPersistentCacheElement.Key] = concurrentDictionary;
                        }
                    }
                }
            }
            return true;
        }

        public override PersistentCache SaveToPersistentCache()
        {
            PersistentCache persistentCache = new PersistentCache
            {
                Version = CacheVersion,
                CacheInstances = new List<PersistentCacheInstance>()
            };
            DeviceAccessBlockPersistentCacheInstance deviceAccessBlockPersistentCacheInstance = new DeviceAccessBlockPersistentCacheInstance
            {
                Version = CacheVersion,
                PersistentCacheDataCacheElements = new List<DeviceAccessBlockPersistentCacheElement>()
            };
            persistentCache.CacheInstances.Add(deviceAccessBlockPersistentCacheInstance);
            foreach (KeyValuePair<Guid, ConcurrentDictionary<string, string>> item in entries)
            {
                // The two lists are filled in the same enumeration, so index k of names pairs with
                // index k of values, which is what loading relies on.
                List<string> list = new List<string>();
                List<string> list2 = new List<string>();
                foreach (KeyValuePair<string, string> item2 in item.Value)
                {
                    list.Add(item2.Key);
                    list2.Add(item2.Value);
                }
                DeviceAccessBlockPersistentCacheElement item3 = new DeviceAccessBlockPersistentCacheElement
                {
                    Key = item.Key,
                    ValueNames = list,
                    Values = list2
                };
                deviceAccessBlockPersistentCacheInstance.PersistentCacheDataCacheElements.Add(item3);
            }
            // The cache counts as clean once the snapshot is built, even though this method does
            // not write it anywhere itself.
            IsDirty = false;
            return persistentCache;
        }

        public IReadOnlyDictionary<string, string> GetDataCacheContent(Guid key)
        {
            if (entries.TryGetValue(key, out ConcurrentDictionary<string, string> value))
            {
                if (value == null)
                {
                    return null;
                }
                // The wrapper is a view over the live inner map, so later updates to that key show
                // through a view returned earlier.
                return new ReadOnlyDictionary<string, string>(value);
            }
            // An unknown key yields null, not an empty dictionary.
            return null;
        }

        public void RemoveDataCacheElement(Guid key)
        {
            // Nothing is written when the key did not exist.
            if (entries.Remove(key))
            {
                IsDirty = true;
                MarkDirtyAndSave();
            }
        }

        public void UpdateDataCacheElement(Guid key, string valueName, string value)
        {
            // The inner map is created on the first value stored for a key.
            if (!entries.TryGetValue(key, out ConcurrentDictionary<string, string> value2))
            {
                value2 = new ConcurrentDictionary<string, string>();
                entries.Add(key, value2);
            }
            value2[valueName] = value;
            // Unlike Remove and Clear, this does not write to disk; the change persists only on a
            // later save.
            IsDirty = true;
        }

        protected override void OnClear()
        {
            entries.Clear();
            MarkDirtyAndSave();
        }

        private void MarkDirtyAndSave()
        {
            IsDirty = true;
            WriteToDisk();
        }
    }
}

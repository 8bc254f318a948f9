/*
 * Maps each Guid key to one string value plus its type name, and persists the entries as XML
 * attributes. GetDataCacheValue turns the stored string back into a bool, double, Int64, string or
 * DateTime by comparing the type name with the block property type names. AddDataCacheElement,
 * RemoveDataCacheElement and OnClear write to disk at once, but Add does nothing when the entry is
 * unchanged. Loading merges into the existing entries, and saving clears IsDirty.
 */
using System;
using System.Collections.Generic;
using A;
using log4net;
using SympholightCore.Workflow.Model.Descriptors;
using Int64BlockProperty = SympholightCore.Workflow.Model.Descriptors.Int64BlockProperty;
using StringBlockProperty = SympholightCore.Workflow.Model.Descriptors.StringBlockProperty;

namespace SympholightCore.Cache.ValueBlock
{
    public class ValueBlockEditableCache : EditableCache
    {
        private readonly Dictionary<Guid, ValueBlockCacheEntry> entries = new Dictionary<Guid, ValueBlockCacheEntry>();

        private readonly ILog log = LogManager.GetLogger("SympholightCore.Cache.ValueBlock", "ValueBlockEditableCache");

        public ValueBlockEditableCache(CacheManager cacheManager, string cacheIdentifier)
            : base(cacheManager, cacheIdentifier)
        {
            CacheVersion = 1;
        }

        public override Type GetPersistentCacheType()
        {
            return typeof(ValueBlockPersistentCacheInstance);
        }

        public override int GetPersistentCacheVersion()
        {
            return CacheVersion;
        }

        public override bool LoadFromPersistentCache(PersistentCache persistentCache)
        {
            for (int i = 0; i < persistentCache.CacheInstances.Count; i++)
            {
                // Instances of other types are skipped, so one persistent cache can hold several
                // kinds.
                if (persistentCache.CacheInstances[i] is ValueBlockPersistentCacheInstance valueBlockPersistentCacheInstance)
                {
                    for (int j = 0; j < valueBlockPersistentCacheInstance.PersistentCacheDataCacheElements.Count; j++)
                    {
                        ValueBlockPersistentCacheElement valueBlockPersistentCacheElement = valueBlockPersistentCacheInstance.PersistentCacheDataCacheElements[j];
                        // Stored strings are taken as they are, without checking that they parse
                        // as their type; a bad one only fails later, in GetDataCacheValue.
                        ValueBlockCacheEntry value = new ValueBlockCacheEntry(valueBlockPersistentCacheElement.Value, valueBlockPersistentCacheElement.ValueType);
                        // Duplicate keys keep the last element read, and keys absent from the file
                        // keep their current entries.
                        entries[valueBlockPersistentCacheElement.Key] = value;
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
            ValueBlockPersistentCacheInstance valueBlockPersistentCacheInstance = new ValueBlockPersistentCacheInstance
            {
                Version = CacheVersion,
                PersistentCacheDataCacheElements = new List<ValueBlockPersistentCacheElement>()
            };
            persistentCache.CacheInstances.Add(valueBlockPersistentCacheInstance);
            foreach (KeyValuePair<Guid, ValueBlockCacheEntry> item in entries)
            {
                ValueBlockPersistentCacheElement item2 = new ValueBlockPersistentCacheElement
                {
                    Key = item.Key,
                    Value = item.Value.Value,
                    ValueType = item.Value.ValueType
                };
                valueBlockPersistentCacheInstance.PersistentCacheDataCacheElements.Add(item2);
            }
            // Marks the cache clean once the snapshot exists; writing it out is left to the
            // caller.
            IsDirty = false;
            return persistentCache;
        }

        public object GetDataCacheValue(Guid key, out string valueType)
        {
            if (entries.TryGetValue(key, out ValueBlockCacheEntry value))
            {
                valueType = value.ValueType;
                // Convert.ToBoolean accepts only True or False, ignoring case, and throws
                // FormatException otherwise, as the double, Int64 and DateTime conversions do for
                // unparsable text; the double and DateTime conversions use the current culture.
                if (valueType == BoolBlockProperty.Type.Name)
                {
                    return Convert.ToBoolean(value.Value);
                }
                if (valueType == DoubleBlockProperty.Type.Name)
                {
                    return Convert.ToDouble(value.Value);
                }
                if (valueType == Int64BlockProperty.Type.Name)
                {
                    return Convert.ToInt64(value.Value);
                }
                if (valueType == StringBlockProperty.Type.Name)
                {
                    return value.Value;
                }
                if (valueType == DateTimeBlockProperty.Type.Name)
                {
                    return Convert.ToDateTime(value.Value);
                }
            }
            // Reached both for a missing key and for an unrecognised type name; with type name Foo
            // the out value is first set to Foo, then reset to null, and the method returns null.
            log.Warn("No value found from cache");
            valueType = null;
            return null;
        }

        public void RemoveDataCacheElement(Guid key)
        {
            if (entries.Remove(key))
            {
                MarkDirtyAndSave();
            }
        }

        public void AddDataCacheElement(Guid key, string value, string valueType)
        {
            ValueBlockCacheEntry value2 = new ValueBlockCacheEntry(value, valueType);
            // An entry equal in both value and type name leaves the cache untouched and avoids a
            // disk write.
            if (entries.TryGetValue(key, out ValueBlockCacheEntry value3) && value3.Equals(value2))
            {
                return;
            }
            // The indexer adds a new key or replaces the existing entry.
            entries[key] = value2;
            MarkDirtyAndSave();
        }

        protected override void OnClear()
        {
            // Everything is dropped, and the now empty cache is written to disk at once.
            entries.Clear();
            MarkDirtyAndSave();
        }

        private void MarkDirtyAndSave()
        {
            // Sets the dirty flag before WriteToDisk.
            IsDirty = true;
            WriteToDisk();
        }
    }
}
